using UnityEngine;
using UnityEngine.Audio;
using solmeTia.Base;

namespace GameCore.Common.AudioSystem
{
    /// <summary>
    /// Holds serialized data only: the clips, their mixer group and the music flag.
    /// </summary>
    public class AudioGroup : MonoBehaviour 
    {
        public AudioMixerGroup mixerGroup;
        public bool isMusic;
        public AudioClip[] sounds;
    }
}
