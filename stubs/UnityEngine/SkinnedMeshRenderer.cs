// Stand-in for the Unity engine (rendering): SkinnedMeshRenderer.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
