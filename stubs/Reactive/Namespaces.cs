// Stand-in for the ZergRush reactive library (not available): its namespaces that the game imports.
// The library's types live in the global namespace (most callers import nothing); these namespaces only make
// the callers' `using` lines resolve. A namespace is visible to the game only if it holds a type, hence the
// internal markers.

namespace ZergRush
{
    internal static class NamespaceMarker { }
}

namespace ZergRush.ReactiveCore
{
    internal static class NamespaceMarker { }
}

namespace ZergRush.ReactiveUI
{
    internal static class NamespaceMarker { }
}

namespace ZergRush.CodeGen
{
    internal static class NamespaceMarker { }
}

namespace ZergRush.Alive
{
    internal static class NamespaceMarker { }
}
