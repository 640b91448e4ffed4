// Stand-in for the Unity engine (physics): Collision, what OnCollisionEnter would be given (never, here).
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }
}
