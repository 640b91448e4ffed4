// Stand-in for the Unity engine (coroutines): a wait of the script's own; the coroutine waits a frame at a
// time while keepWaiting is true (it runs as a nested enumerator, as in Unity).
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }
}
