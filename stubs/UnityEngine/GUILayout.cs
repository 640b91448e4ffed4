// Stand-in for the Unity engine (immediate-mode GUI): GUILayout, which draws nothing.
namespace UnityEngine
{
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text)
        {
        }

        public static void Label(string text, GUIStyle style)
        {
        }
    }
}
