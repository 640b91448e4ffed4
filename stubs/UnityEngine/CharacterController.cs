// Stand-in for the Unity engine (physics): CharacterController. With no physics world, the controller always
// stands on the ground: Move applies the motion to the transform, all but a downward part.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        public bool isGrounded { get { return true; } }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get { return CollisionFlags.Below; } }

        public CollisionFlags Move(Vector3 motion)
        {
            float dt = Time.deltaTime;
            // Standing on the ground, the controller goes no lower: the ground stops a motion's downward part.
            if (motion.y < 0f)
                motion.y = 0f;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance)
                transform.position += motion;
            return CollisionFlags.Below;
        }

        public bool SimpleMove(Vector3 speed)
        {
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return true;
        }

        internal override Vector3 LocalCenter()
        {
            return center;
        }

        internal override Vector3 LocalSize()
        {
            float d = radius * 2f;
            return new Vector3(d, System.Math.Max(height, d), d);
        }
    }
}
