using System.Diagnostics;

namespace GameCore.Tools
{
    /// <summary>
    /// The clock of a match or a lobby. It measures time itself (it runs from its creation); each
    /// Tick publishes the seconds since the previous Tick on tickStream, and deltaTime keeps them.
    /// </summary>
    public class GameTimer
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private long _lastTickMilliseconds;

        public Stream<float> tickStream = new Stream<float>();

        public float deltaTime { get; private set; }

        /// <summary>
        /// Milliseconds since the start or the last Reset.
        /// </summary>
        public long stopwatchTimeFromStart
        {
            get { return _stopwatch.ElapsedMilliseconds; }
        }

        public uint timeInMiliseconds
        {
            get { return (uint) _stopwatch.ElapsedMilliseconds; }
        }

        public void Reset()
        {
            _stopwatch.Restart();
            _lastTickMilliseconds = 0;
        }

        public void Tick()
        {
            var now = _stopwatch.ElapsedMilliseconds;
            deltaTime = (now - _lastTickMilliseconds) * 0.001f;
            _lastTickMilliseconds = now;
            tickStream.Send(deltaTime);
        }
    }
}
