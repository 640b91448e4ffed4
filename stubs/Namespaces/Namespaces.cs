// Stand-in for libraries whose namespaces some files import but use nothing from: ModestTree (Zenject's
// utilities), DG.Tweening (DOTween), DigitalRuby.PyroParticles, solmeTia.Base, pdollar ($P gesture
// recognizer) and ProtoBuf (protobuf-net). Each holds one internal marker type, because a namespace with no
// type in it is not seen from another assembly.
namespace ModestTree
{
    internal static class ImportedNamespace
    {
    }
}

namespace DG.Tweening
{
    internal static class ImportedNamespace
    {
    }
}

namespace DigitalRuby.PyroParticles
{
    internal static class ImportedNamespace
    {
    }
}

namespace solmeTia.Base
{
    internal static class ImportedNamespace
    {
    }
}

namespace pdollar
{
    internal static class ImportedNamespace
    {
    }
}

namespace ProtoBuf
{
    internal static class ImportedNamespace
    {
    }
}
