// Stand-in for the Unity engine (player loop): the host API of this stand-in, not a Unity API. The start
// (or a test) drives the game one frame at a time: Tick(deltaTime) runs a frame, RunFor runs frames for a
// span of simulated time, Pause sends OnApplicationPause, Reset destroys every object and clears the state.
// A frame: scene loads, Start, FixedUpdate steps (+ their coroutines), Start, the host's tap (Input.Tap),
// Update, coroutines, Invoke timers, LateUpdate, end-of-frame coroutines, then the objects Destroy marked are
// destroyed (OnDestroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        sealed class PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();
        static bool s_InFrame;

        /// <summary>True while a frame runs (inside Tick).</summary>
        public static bool InFrame
        {
            get { return s_InFrame; }
        }

        /// <summary>Set once Application.Quit has been called; the start stops ticking then.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame of deltaTime seconds of unscaled time.</summary>
        public static void Tick(float deltaTime)
        {
            if (s_InFrame)
                throw new InvalidOperationException("PlayerLoop.Tick called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.BeginFrame(deltaTime);
                Input.BeginFrame();
                SceneManagement.SceneManager.RunPendingLoads();
                Lifecycle.RunStarts();
                while (Time.BeginFixedStep())
                {
                    try
                    {
                        Lifecycle.RunStarts();
                        Lifecycle.RunFixedUpdate();
                        CoroutineRunner.RunAfterFixedUpdate();
                    }
                    finally
                    {
                        Time.EndFixedStep();
                    }
                }
                Lifecycle.RunStarts();
                Input.DeliverTap();
                Lifecycle.RunUpdate();
                CoroutineRunner.RunAfterUpdate();
                InvokeScheduler.Run();
                Lifecycle.RunLateUpdate();
                CoroutineRunner.RunEndOfFrame();
                RunPendingDestroys();
            }
            finally
            {
                Input.EndFrame();
                s_InFrame = false;
            }
        }

        /// <summary>Runs frames of step seconds until seconds of time have passed (the last frame may be shorter).</summary>
        public static void RunFor(float seconds, float step)
        {
            if (step <= 0f)
                throw new ArgumentOutOfRangeException("step");
            double left = seconds;
            while (left > 1e-6)
            {
                float dt = (float)Math.Min(step, left);
                Tick(dt);
                left -= dt;
            }
        }

        /// <summary>Runs frames of step seconds until the condition holds or maxSeconds have passed; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float step)
        {
            if (step <= 0f)
                throw new ArgumentOutOfRangeException("step");
            double left = maxSeconds;
            while (!condition())
            {
                if (left <= 1e-6)
                    return false;
                float dt = (float)Math.Min(step, left);
                Tick(dt);
                left -= dt;
            }
            return true;
        }

        /// <summary>The application goes to the background (true) or comes back (false): OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            Lifecycle.SendApplicationPause(paused);
        }

        /// <summary>Destroys every object at once (OnDisable/OnDestroy run) and clears the loop, the clock and the scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.m_Destroyed && (object)go.transform.parent == null)
                    Lifecycle.DestroyNow(go);
            }
            foreach (GameObject go in GameObject.AllLive())
                Lifecycle.DestroyNow(go);
            foreach (ScriptableObject so in ScriptableObject.AllLive())
                Lifecycle.DestroyNow(so);
            s_PendingDestroy.Clear();
            CoroutineRunner.Clear();
            InvokeScheduler.Clear();
            Lifecycle.Clear();
            Time.Clear();
            SceneManagement.SceneManager.Clear();
            Input.Clear();
            QuitRequested = false;
            s_InFrame = false;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            foreach (PendingDestroy p in s_PendingDestroy)
            {
                if (ReferenceEquals(p.Target, obj))
                {
                    p.Due = Math.Min(p.Due, Time.time + delay);
                    return;
                }
            }
            s_PendingDestroy.Add(new PendingDestroy { Target = obj, Due = Time.time + delay });
        }

        static void RunPendingDestroys()
        {
            foreach (PendingDestroy p in new List<PendingDestroy>(s_PendingDestroy))
            {
                if (p.Due > Time.time)
                    continue;
                s_PendingDestroy.Remove(p);
                Lifecycle.DestroyNow(p.Target);
            }
        }
    }
}
