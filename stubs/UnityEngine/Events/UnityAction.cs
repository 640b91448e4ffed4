// Stand-in for the Unity engine (events): UnityAction, a listener of a UnityEvent.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
