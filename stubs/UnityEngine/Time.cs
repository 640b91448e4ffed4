// Stand-in for the Unity engine (player loop): the clock of the frame. It follows the PlayerLoop
// stand-in's simulated time only (realtimeSinceStartup too), so a run is repeatable.
namespace UnityEngine
{
    public class Time
    {
        static float s_Time;
        static float s_UnscaledTime;
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        static float s_SmoothDeltaTime;
        static float s_FixedTime;
        static float s_FixedDeltaTime = 0.02f;
        static float s_TimeScale = 1f;
        static float s_LevelLoadTime;
        static int s_FrameCount;
        static bool s_InFixedStep;

        /// <summary>Scaled seconds of the last frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return s_SmoothDeltaTime; }
        }

        /// <summary>Scaled seconds since the start (fixedTime inside FixedUpdate).</summary>
        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return s_UnscaledTime; }
        }

        public static float fixedTime
        {
            get { return s_FixedTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float timeSinceLevelLoad
        {
            get { return s_Time - s_LevelLoadTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaledDelta;
            s_UnscaledTime += unscaledDelta;
            // deltaTime is not capped here, and BeginFixedStep catches up on every missed fixed
            // step; Unity limits both by Time.maximumDeltaTime, a third of a second by default.
            s_DeltaTime = unscaledDelta * s_TimeScale;
            s_Time += s_DeltaTime;
            s_SmoothDeltaTime = s_FrameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
        }

        /// <summary>Enters the next fixed step if one is due by the frame's time; false when none is.</summary>
        internal static bool BeginFixedStep()
        {
            if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-5f)
                return false;
            s_FixedTime += s_FixedDeltaTime;
            s_InFixedStep = true;
            return true;
        }

        internal static void EndFixedStep()
        {
            s_InFixedStep = false;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = s_Time;
        }

        internal static void Clear()
        {
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0f;
            s_FixedTime = s_LevelLoadTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }
    }
}
