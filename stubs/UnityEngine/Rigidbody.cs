// Stand-in for the Unity engine (physics): Rigidbody. No simulation runs: the body keeps its
// settings and velocities, and a force changes the velocity but moves nothing.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                default:
                    velocity += force / mass * Time.fixedDeltaTime;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // The position is ignored here, so only the velocity changes; Unity also adds the
            // torque that a force applied away from the centre of mass produces.
            AddForce(force, ForceMode.Force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
        }

        /// <summary>
        /// Torque does nothing here; in Unity it changes angularVelocity.
        /// </summary>
        public void AddTorque(Vector3 torque)
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
        }

        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }

        /// <summary>
        /// Always false here, since Sleep does nothing; Unity reports true for a body that has been
        /// put to sleep.
        /// </summary>
        public bool IsSleeping()
        {
            return false;
        }
    }
}
