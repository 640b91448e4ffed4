// Stand-in for the Unity engine (immediate-mode GUI): GUI, with no screen to draw on; keeps its skin.
namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin s_Skin;

        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { s_Skin = value; }
        }
    }
}
