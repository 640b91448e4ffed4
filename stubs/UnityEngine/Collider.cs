// Stand-in for the Unity engine (physics): Collider. There is no physics world here: colliders keep
// their settings and report their box, and nothing ever collides.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world box around the collider; a collider without a shape is a point at its transform.
        public Bounds bounds
        {
            get
            {
                if ((object)gameObject == null)
                    return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 scale = transform.lossyScale;
                Vector3 size = LocalSize();
                Vector3 extents = Vector3.Scale(size, new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), System.Math.Abs(scale.z))) * 0.5f;
                Vector3 right = transform.rotation * new Vector3(extents.x, 0f, 0f);
                Vector3 up = transform.rotation * new Vector3(0f, extents.y, 0f);
                Vector3 forward = transform.rotation * new Vector3(0f, 0f, extents.z);
                Vector3 world = new Vector3(
                    System.Math.Abs(right.x) + System.Math.Abs(up.x) + System.Math.Abs(forward.x),
                    System.Math.Abs(right.y) + System.Math.Abs(up.y) + System.Math.Abs(forward.y),
                    System.Math.Abs(right.z) + System.Math.Abs(up.z) + System.Math.Abs(forward.z));
                return new Bounds(transform.TransformPoint(LocalCenter()), world * 2f);
            }
        }

        /// <summary>
        /// Always a miss with an empty hit in this stub; Unity tests the ray against the collider's
        /// own shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>
        /// Clamps to the world-axis box from bounds, so for a capsule or a rotated box the point
        /// can lie off the actual shape; Unity returns the closest point on the collider itself.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        internal virtual Vector3 LocalCenter()
        {
            return Vector3.zero;
        }

        internal virtual Vector3 LocalSize()
        {
            return Vector3.zero;
        }
    }
}
