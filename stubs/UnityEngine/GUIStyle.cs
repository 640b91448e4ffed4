// Stand-in for the Unity engine (immediate-mode GUI): GUIStyle.
namespace UnityEngine
{
    public class GUIStyle
    {
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
    }
}
