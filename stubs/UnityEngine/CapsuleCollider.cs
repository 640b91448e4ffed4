// Stand-in for the Unity engine (physics): CapsuleCollider (direction 0, 1, 2 = X, Y, Z axis).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter()
        {
            return center;
        }

        internal override Vector3 LocalSize()
        {
            float d = radius * 2f;
            Vector3 size = new Vector3(d, d, d);
            size[direction] = System.Math.Max(height, d);
            return size;
        }
    }
}
