using System;
using System.Diagnostics;

namespace GameCore.Tools
{
    /// <summary>
    /// The clock of a match or a lobby. It measures time itself (it runs from its creation, on a
    /// stopwatch unless it is given another clock of milliseconds); each Tick publishes the seconds
    /// since the previous Tick on tickStream, and deltaTime keeps them.
    /// </summary>
    public class GameTimer
    {
        private readonly Func<long> _clock;
        private long _start;
        private long _lastTickMilliseconds;

        public Stream<float> tickStream = new Stream<float>();

        public float deltaTime { get; private set; }

        public GameTimer() : this(StartStopwatch())
        {
        }

        /// <summary>
        /// A timer on the given clock (milliseconds that only grow).
        /// </summary>
        public GameTimer(Func<long> clock)
        {
            _clock = clock;
            _start = clock();
        }

        private static Func<long> StartStopwatch()
        {
            var stopwatch = Stopwatch.StartNew();
            return () => stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Milliseconds since the start or the last Reset.
        /// </summary>
        public long stopwatchTimeFromStart
        {
            get { return _clock() - _start; }
        }

        public uint timeInMiliseconds
        {
            get { return (uint) stopwatchTimeFromStart; }
        }

        public void Reset()
        {
            _start = _clock();
            _lastTickMilliseconds = 0;
        }

        public void Tick()
        {
            var now = stopwatchTimeFromStart;
            deltaTime = (now - _lastTickMilliseconds) * 0.001f;
            _lastTickMilliseconds = now;
            tickStream.Send(deltaTime);
        }
    }
}
