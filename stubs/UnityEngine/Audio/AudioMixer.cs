// Stand-in for the Unity engine (audio): AudioMixer, keeping its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Any name is accepted and true returned; Unity returns false for parameters that are not
        /// exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Parameters.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return m_Parameters.Remove(name);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return new AudioMixerGroup[0];
        }
    }
}
