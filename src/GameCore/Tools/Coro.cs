using System.Collections;
using System.Collections.Generic;

namespace GameCore.Tools
{
    /// <summary>
    /// A coroutine run by a RoutineScheduler: the stack of its nested enumerators and what it waits
    /// for. Yielding a Coro waits until that coroutine is done.
    /// </summary>
    public class Coro
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitSeconds;
        internal bool waitUpdate;
        internal Coro waitCoro;

        internal bool IsDone { get; set; }

        internal Coro(IEnumerator routine)
        {
            stack.Push(routine);
        }
    }
}
