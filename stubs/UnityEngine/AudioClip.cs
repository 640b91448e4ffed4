// Stand-in for the Unity engine (assets): a sound; a blank one (missing art) lasts no time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
