// Stand-in for the Unity engine (audio): AudioListener, keeping the global volume and pause.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
