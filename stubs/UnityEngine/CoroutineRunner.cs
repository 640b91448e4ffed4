// Stand-in for the Unity engine (coroutines): steps every running coroutine on the player loop. A yield of
// null or any plain value waits one frame; WaitForSeconds waits game time; WaitForEndOfFrame and
// WaitForFixedUpdate wait for those points of the frame; a Coroutine or AsyncOperation waits until it ends;
// a yielded IEnumerator (CustomYieldInstruction too) runs nested inside the coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (Object.IsNull(owner))
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && ReferenceEquals(co.m_Owner, owner))
                Kill(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in new List<Coroutine>(s_Running))
            {
                if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Root, routine))
                    Kill(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in new List<Coroutine>(s_Running))
            {
                if (ReferenceEquals(co.m_Owner, owner))
                    Kill(co);
            }
        }

        static void Kill(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        static void Finish(Coroutine co)
        {
            Kill(co);
            foreach (Coroutine waiter in new List<Coroutine>(s_Running))
            {
                if (waiter.m_Wait == Coroutine.WaitKind.Coroutine && ReferenceEquals(waiter.m_WaitTarget, co) && !waiter.m_Done)
                    Step(waiter);
            }
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = Coroutine.WaitKind.None;
            co.m_WaitTarget = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                if (Wait(co, top.Current))
                    return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it goes on at once.</summary>
        static bool Wait(Coroutine co, object yielded)
        {
            co.m_WaitFrame = Time.frameCount;
            if (yielded is WaitForSeconds)
            {
                co.m_Wait = Coroutine.WaitKind.Seconds;
                co.m_WaitUntil = Time.time + ((WaitForSeconds)yielded).m_Seconds;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                co.m_Wait = Coroutine.WaitKind.EndOfFrame;
                return true;
            }
            if (yielded is WaitForFixedUpdate)
            {
                co.m_Wait = Coroutine.WaitKind.FixedUpdate;
                return true;
            }
            if (yielded is Coroutine)
            {
                if (((Coroutine)yielded).m_Done)
                    return false;
                co.m_Wait = Coroutine.WaitKind.Coroutine;
                co.m_WaitTarget = yielded;
                return true;
            }
            if (yielded is AsyncOperation)
            {
                if (((AsyncOperation)yielded).isDone)
                    return false;
                co.m_Wait = Coroutine.WaitKind.AsyncOperation;
                co.m_WaitTarget = yielded;
                return true;
            }
            if (yielded is IEnumerator)
            {
                co.m_Stack.Push((IEnumerator)yielded);
                return false;
            }
            co.m_Wait = Coroutine.WaitKind.NextFrame;
            return true;
        }

        static bool Due(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Coroutine.WaitKind.NextFrame:
                    return Time.frameCount > co.m_WaitFrame;
                case Coroutine.WaitKind.Seconds:
                    return Time.frameCount > co.m_WaitFrame && Time.time >= co.m_WaitUntil;
                case Coroutine.WaitKind.Coroutine:
                    return ((Coroutine)co.m_WaitTarget).m_Done;
                case Coroutine.WaitKind.AsyncOperation:
                    return ((AsyncOperation)co.m_WaitTarget).isDone;
                default:
                    return false;
            }
        }

        /// <summary>After Update: the coroutines waiting a frame, game time, another coroutine or an operation.</summary>
        internal static void RunAfterUpdate()
        {
            foreach (Coroutine co in new List<Coroutine>(s_Running))
            {
                if (!co.m_Done && Due(co))
                    Step(co);
            }
        }

        internal static void RunAfterFixedUpdate()
        {
            RunWaiting(Coroutine.WaitKind.FixedUpdate);
        }

        internal static void RunEndOfFrame()
        {
            RunWaiting(Coroutine.WaitKind.EndOfFrame);
        }

        static void RunWaiting(Coroutine.WaitKind kind)
        {
            foreach (Coroutine co in new List<Coroutine>(s_Running))
            {
                if (!co.m_Done && co.m_Wait == kind)
                    Step(co);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running)
                co.m_Done = true;
            s_Running.Clear();
        }
    }
}
