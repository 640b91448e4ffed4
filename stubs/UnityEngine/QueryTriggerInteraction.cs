// Stand-in for the Unity engine (physics): QueryTriggerInteraction.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }
}
