// Stand-in for the Unity engine (animation): RuntimeAnimatorController, an animator's state machine asset.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
