// Stand-in for the Unity engine (physics): MeshCollider.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }
}
