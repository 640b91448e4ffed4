// Stand-in for the A* Pathfinding Project's bundled JsonFx serializer: one file imports the namespace and
// uses nothing from it, so it holds only an internal marker type (a namespace with no type is not seen from
// another assembly).
namespace Pathfinding.Serialization.JsonFx
{
    internal static class ImportedNamespace
    {
    }
}
