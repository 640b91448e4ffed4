using UnityEngine;

namespace GameCore.Common
{
    /// <summary>
    /// Server clock of the profile's timers, in whole seconds: set at each sync from the server's
    /// time and run on with the real time since then. Lives on its own object, made on first use.
    /// </summary>
    public class TimerInstance : MonoBehaviour
    {
        private static TimerInstance _inst;

        private readonly Cell<long> _timer = new Cell<long>();
        private readonly Cell<int> _timeSinceLastSync = new Cell<int>();

        private long _serverTime;
        private float _syncRealtime;

        public static TimerInstance Inst
        {
            get
            {
                if (_inst == null)
                {
                    var go = new GameObject("TimerInstance");
                    DontDestroyOnLoad(go);
                    _inst = go.AddComponent<TimerInstance>();
                }
                return _inst;
            }
        }

        /// <summary>
        /// The server time now, in seconds.
        /// </summary>
        public ICell<long> Timer
        {
            get { return _timer; }
        }

        /// <summary>
        /// Whole seconds since the last server time was set.
        /// </summary>
        public ICell<int> TimeSinceLastSync
        {
            get { return _timeSinceLastSync; }
        }

        public void SetServerTime(long time)
        {
            _serverTime = time;
            _syncRealtime = Time.realtimeSinceStartup;
            _timeSinceLastSync.value = 0;
            _timer.value = time;
        }

        void Update()
        {
            var elapsed = (int) (Time.realtimeSinceStartup - _syncRealtime);
            _timeSinceLastSync.value = elapsed;
            _timer.value = _serverTime + elapsed;
        }
    }
}
