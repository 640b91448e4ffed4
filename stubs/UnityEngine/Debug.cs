// Stand-in for the Unity engine (services): Debug writes each message to the console on one line, with its
// level; DrawLine/DrawRay (no screen here) are written the same way.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static bool isDebugBuild
        {
            // Always true here, whereas Unity gives true only in the Editor and in Development
            // Builds and false in other player builds.
            get { return true; }
        }

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + level + "] " + text.Replace("\r", "").Replace("\n", " | "));
            Console.Out.Flush();
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        /// <summary>
        /// The context object is ignored here and in the other overloads that take one, except
        /// LogException, which prints only its type name; Unity keeps the context with the console
        /// entry so that selecting the message highlights that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        /// <summary>The exception's type and message and where it was thrown, on one line (the whole stack
        /// when the environment variable UNITY_STACKTRACE is set).</summary>
        public static void LogException(Exception exception, Object context)
        {
            string where = "";
            if (exception.StackTrace != null)
            {
                string first = System.Environment.GetEnvironmentVariable("UNITY_STACKTRACE") != null
                    ? exception.ToString() : exception.StackTrace.TrimStart().Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            string on = (object)context == null ? "" : " [" + context.GetType().Name + "]";
            Write("Exception", exception.GetType().FullName + ": " + exception.Message + where + on);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
                Write("Assert", "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write("Assert", message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
            DrawLine(start, end, Color.white, 0f);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            DrawLine(start, end, color, 0f);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            Write("DrawLine", start + " -> " + end + " " + color + " " + duration + "s");
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
            DrawRay(start, dir, Color.white, 0f);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
            DrawRay(start, dir, color, 0f);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
            Write("DrawRay", start + " dir " + dir + " " + color + " " + duration + "s");
        }
    }
}
