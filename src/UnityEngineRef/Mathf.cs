namespace UnityEngineRef
{
    /// <summary>
    /// The maths of the Unity-free server files: the same functions as UnityEngine.Mathf, to which
    /// it hands the work.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f)
        {
            return UnityEngine.Mathf.Abs(f);
        }

        public static int Abs(int value)
        {
            return UnityEngine.Mathf.Abs(value);
        }

        public static float Clamp(float value, float min, float max)
        {
            return UnityEngine.Mathf.Clamp(value, min, max);
        }

        public static int RoundToInt(float f)
        {
            return UnityEngine.Mathf.RoundToInt(f);
        }

        public static float DeltaAngle(float current, float target)
        {
            return UnityEngine.Mathf.DeltaAngle(current, target);
        }
    }
}
