// Stand-in for the Unity engine (video): VideoPlayer. There is no decoder: a video is prepared at
// once and its playback ends as soon as it starts (started, then loopPointReached, are raised in Play).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool m_Prepared;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public double time { get; set; }

        // A player that plays on awake prepares itself once it is active.
        public bool isPrepared { get { return m_Prepared || (playOnAwake && isActiveAndEnabled); } }

        public bool isPlaying { get { return false; } }

        public bool isPaused { get { return false; } }

        public void Prepare()
        {
            m_Prepared = true;
            if (prepareCompleted != null)
                prepareCompleted(this);
        }

        public void Play()
        {
            if (!m_Prepared)
                Prepare();
            if (started != null)
                started(this);
            if (loopPointReached != null)
                loopPointReached(this);
        }

        public void Pause()
        {
        }

        public void Stop()
        {
            m_Prepared = false;
            time = 0;
        }
    }
}
