// Stand-in for the Unity engine (particles): ParticleSystem. No particle is made; the play state and
// the settings that are set are kept (a system that does not loop stops after its duration).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only timing is simulated: Play records Time.time, and a system that does not loop counts as
    /// playing while elapsed time times simulationSpeed is below duration. For example, duration 5
    /// and speed 2 started at time 10 stop playing at 12.5. No particles exist, so particleCount is
    /// always 0 and Clear, Emit and Simulate do nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartedAt;
        private readonly Settings m_Settings = new Settings();

        internal class Settings
        {
            public bool loop = true;
            public float duration = 5f;
            public bool playOnAwake = true;
            public float simulationSpeed = 1f;
            public int maxParticles = 1000;
            public Color startColor = Color.white;
            public float startSize = 1f;
            public float startLifetime = 5f;
            public float startSpeed = 5f;
            public bool emissionEnabled = true;
            public float rateOverTime = 10f;
        }

        public struct MainModule
        {
            private readonly Settings m_Settings;

            internal MainModule(Settings settings)
            {
                m_Settings = settings;
            }

            public bool loop { get { return m_Settings.loop; } set { m_Settings.loop = value; } }
            public float duration { get { return m_Settings.duration; } set { m_Settings.duration = value; } }
            public bool playOnAwake { get { return m_Settings.playOnAwake; } set { m_Settings.playOnAwake = value; } }
            public float simulationSpeed { get { return m_Settings.simulationSpeed; } set { m_Settings.simulationSpeed = value; } }
            public int maxParticles { get { return m_Settings.maxParticles; } set { m_Settings.maxParticles = value; } }
            public MinMaxGradient startColor { get { return new MinMaxGradient(m_Settings.startColor); } set { m_Settings.startColor = value.color; } }
            public MinMaxCurve startSize { get { return new MinMaxCurve(m_Settings.startSize); } set { m_Settings.startSize = value.constant; } }
            public MinMaxCurve startLifetime { get { return new MinMaxCurve(m_Settings.startLifetime); } set { m_Settings.startLifetime = value.constant; } }
            public MinMaxCurve startSpeed { get { return new MinMaxCurve(m_Settings.startSpeed); } set { m_Settings.startSpeed = value.constant; } }
        }

        public struct EmissionModule
        {
            private readonly Settings m_Settings;

            internal EmissionModule(Settings settings)
            {
                m_Settings = settings;
            }

            public bool enabled { get { return m_Settings.emissionEnabled; } set { m_Settings.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return new MinMaxCurve(m_Settings.rateOverTime); } set { m_Settings.rateOverTime = value.constant; } }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public MainModule main { get { return new MainModule(m_Settings); } }
        public EmissionModule emission { get { return new EmissionModule(m_Settings); } }

        public bool loop { get { return m_Settings.loop; } set { m_Settings.loop = value; } }
        public float duration { get { return m_Settings.duration; } }
        public bool enableEmission { get { return m_Settings.emissionEnabled; } set { m_Settings.emissionEnabled = value; } }
        public float emissionRate { get { return m_Settings.rateOverTime; } set { m_Settings.rateOverTime = value; } }
        public Color startColor { get { return m_Settings.startColor; } set { m_Settings.startColor = value; } }
        public float startSize { get { return m_Settings.startSize; } set { m_Settings.startSize = value; } }
        public float startLifetime { get { return m_Settings.startLifetime; } set { m_Settings.startLifetime = value; } }
        public float startSpeed { get { return m_Settings.startSpeed; } set { m_Settings.startSpeed = value; } }
        public float playbackSpeed { get { return m_Settings.simulationSpeed; } set { m_Settings.simulationSpeed = value; } }
        public int particleCount { get { return 0; } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused)
                    return false;
                if (m_Settings.loop)
                    return true;
                return (Time.time - m_StartedAt) * m_Settings.simulationSpeed < m_Settings.duration;
            }
        }

        public bool isPaused { get { return m_Paused; } }
        /// <summary>
        /// A system that does not loop and has run past its duration still reads as not stopped
        /// here, because only Stop clears m_Playing. Unity reports it as stopped once it has
        /// finished.
        /// </summary>
        public bool isStopped { get { return !m_Playing; } }
        public bool isEmitting { get { return isPlaying && m_Settings.emissionEnabled; } }

        public float time
        {
            // Keeps advancing while paused because the start time is not frozen, unlike Unity,
            // where time holds during a pause.
            get { return m_Playing ? (Time.time - m_StartedAt) * m_Settings.simulationSpeed : 0f; }
            set { m_StartedAt = Time.time - value; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            // A paused system counts as not playing, so Play after Pause restarts time from 0,
            // unlike Unity, which resumes from where it paused.
            if (!m_Playing || !isPlaying)
                m_StartedAt = Time.time;
            m_Playing = true;
            m_Paused = false;
            if (withChildren)
                ForChildren(ps => ps.Play(false));
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            m_Playing = false;
            m_Paused = false;
            if (withChildren)
                ForChildren(ps => ps.Stop(false));
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            if (m_Playing)
                m_Paused = true;
            if (withChildren)
                ForChildren(ps => ps.Pause(false));
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
        }

        public void Emit(int count)
        {
        }

        public void Simulate(float t)
        {
        }

        public bool IsAlive()
        {
            return isPlaying;
        }

        /// <summary>
        /// withChildren is ignored and only this system's play state is checked. Unity's IsAlive
        /// also counts particles still alive and, when asked, child systems.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            return isPlaying;
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (ps != this)
                    action(ps);
            }
        }
    }
}
