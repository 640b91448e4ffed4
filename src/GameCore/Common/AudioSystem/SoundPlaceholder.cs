/*
 * Starts a looping 3D sound that follows this object on Awake, using the clip name registered for
 * its enum value through InitSound, which AudioManager.LoadData calls for Bonfire.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.AudioSystem
{
    public class SoundPlaceholder : MonoBehaviour
    {
        public SoundPlaceholderEnum sound;
        private AudioSource _source;

        public static void InitSound(SoundPlaceholderEnum soundEnum, string soundString)
        {
            _soundsDict.Add(soundEnum, soundString);
        }

        private static Dictionary<SoundPlaceholderEnum, string> _soundsDict = new Dictionary<SoundPlaceholderEnum, string>();
        void Awake()
        {
            // A placeholder that awakes before its value is registered plays nothing and never
            // retries.
            if (!_soundsDict.ContainsKey(sound)) 
                return;

            if (!AudioManager.PlayIn3D(_soundsDict[sound], transform))
                return;
            _source = AudioManager.lastUsedSource;
            _source.loop = true;
        }
    }
}
