using System.Collections;
using System.Collections.Generic;
using GameCore.Diagnostics.Profiler;

namespace GameCore.Tools
{
    /// <summary>
    /// Runs coroutines on the game's own clock, for code that has no MonoBehaviour (the simulation,
    /// the REST client). A coroutine runs to its first yield when started, then on each Update. It
    /// may yield null or WaitUpdate() (the next Update), WaitSeconds(s) (the Updates whose deltas
    /// add up to s), a Coro (until that one is done) or an IEnumerator (run nested, then go on).
    /// </summary>
    public class RoutineScheduler
    {
        private readonly List<Coro> _running = new List<Coro>();

        public ProcessorInfo Profiler { get; set; }

        public Coro StartCoroutine(IEnumerator routine)
        {
            var coro = new Coro(routine);
            _running.Add(coro);
            Step(coro, 0f);
            return coro;
        }

        public void StopCoroutine(Coro coro)
        {
            if (coro == null) return;
            coro.IsDone = true;
            _running.Remove(coro);
        }

        public object WaitUpdate()
        {
            return null;
        }

        public object WaitSeconds(float seconds)
        {
            return new WaitTime(seconds);
        }

        public void Update(float delta)
        {
            var running = _running.ToArray();
            foreach (var coro in running)
            {
                if (coro.IsDone) continue;
                Step(coro, delta);
            }
        }

        public void Clear()
        {
            foreach (var coro in _running) coro.IsDone = true;
            _running.Clear();
        }

        private void Step(Coro coro, float delta)
        {
            if (coro.waitUpdate)
            {
                coro.waitUpdate = false;
                if (coro.waitSeconds > 0)
                {
                    coro.waitSeconds -= delta;
                    if (coro.waitSeconds > 0)
                    {
                        coro.waitUpdate = true;
                        return;
                    }
                }
            }
            if (coro.waitCoro != null)
            {
                if (!coro.waitCoro.IsDone) return;
                coro.waitCoro = null;
            }

            while (coro.stack.Count > 0)
            {
                var top = coro.stack.Peek();
                var moved = top.MoveNext();
                if (coro.IsDone) return;
                if (!moved)
                {
                    coro.stack.Pop();
                    continue;
                }

                var yielded = top.Current;
                var nested = yielded as IEnumerator;
                if (nested != null)
                {
                    coro.stack.Push(nested);
                    continue;
                }

                var other = yielded as Coro;
                if (other != null)
                {
                    if (other.IsDone) continue;
                    coro.waitCoro = other;
                    return;
                }

                var wait = yielded as WaitTime;
                coro.waitSeconds = wait != null ? wait.Seconds : 0f;
                coro.waitUpdate = true;
                return;
            }

            coro.IsDone = true;
            _running.Remove(coro);
        }

        private class WaitTime
        {
            public readonly float Seconds;

            public WaitTime(float seconds)
            {
                Seconds = seconds;
            }
        }
    }
}
