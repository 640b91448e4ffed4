// Stand-in for the Unity engine (immediate-mode GUI): GUISkin, a set of styles.
namespace UnityEngine
{
    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[] { new GUIStyle() };
    }
}
