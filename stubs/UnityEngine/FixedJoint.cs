// Stand-in for the Unity engine (physics): FixedJoint.
namespace UnityEngine
{
    public class FixedJoint : Joint
    {
    }
}
