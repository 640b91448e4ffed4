// Stand-in for the Unity engine (animation): AnimatorUpdateMode.
namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime,
    }
}
