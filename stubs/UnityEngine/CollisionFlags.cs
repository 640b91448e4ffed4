// Stand-in for the Unity engine (physics): CollisionFlags, what a CharacterController.Move touched.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }
}
