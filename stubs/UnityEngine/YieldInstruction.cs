// Stand-in for the Unity engine (coroutines): the base of the values a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
