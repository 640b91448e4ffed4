// Stand-in for the Unity engine (audio): AudioSource. Nothing is heard; the play state is kept, and a
// clip that does not loop stops playing once its length (at this pitch) has passed in real time.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartedAt;
        private float m_PausedAt;
        private float m_Offset;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused)
                    return false;
                if (loop || clip == null)
                    return m_Playing;
                return Position() < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing || clip == null)
                    return m_Offset;
                float position = Position();
                if (clip.length <= 0f)
                    return 0f;
                return loop ? Mathf.Repeat(position, clip.length) : Math.Min(position, clip.length);
            }
            set
            {
                m_Offset = Math.Max(0f, value);
                m_StartedAt = Now();
                m_PausedAt = m_StartedAt;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null)
                return;
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Now() + Math.Max(0f, delay);
        }

        /// <summary>
        /// PlayOneShot and PlayClipAtPoint have empty bodies here, so they change neither isPlaying
        /// nor time, while Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Offset = 0f;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused)
                return;
            m_Paused = true;
            m_PausedAt = Now();
        }

        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_Paused = false;
            m_StartedAt += Now() - m_PausedAt;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }

        // Seconds of the clip played so far.
        private float Position()
        {
            float now = m_Paused ? m_PausedAt : Now();
            // Only the size of pitch counts here: a negative pitch advances the position just as a
            // positive one does, whereas Unity plays the clip backwards.
            return m_Offset + Math.Max(0f, now - m_StartedAt) * Math.Abs(pitch);
        }

        private static float Now()
        {
            return Time.realtimeSinceStartup;
        }
    }
}
