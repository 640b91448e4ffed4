/*
 * Buffers log lines and hands them in batches to a subclass's WriteLines, either right after each
 * write or from a coroutine started by the Scheduler setter.
 */
using System.Collections;
using System.Collections.Generic;
using GameCore.Tools;

namespace GameSimulation.Utils
{
    /// <summary>
    /// Where a Logger writes: lines are kept and written out together every flushInterval seconds
    /// of the Scheduler (at once when there is no interval or no scheduler).
    /// </summary>
    public abstract class LoggerStream
    {
        private readonly float _flushInterval;
        private readonly List<string> _lines = new List<string>();
        private RoutineScheduler _scheduler;

        /// <summary>
        /// ~0 sets every bit, so by default every kind of line passes.
        /// </summary>
        public LogSettings Settings = (LogSettings) ~0;

        public RoutineScheduler Scheduler
        {
            get { return _scheduler; }
            set
            {
                _scheduler = value;
                // Each assignment of a scheduler starts a new loop; a loop ends once the property
                // holds a different scheduler.
                if (_scheduler != null && _flushInterval > 0) _scheduler.StartCoroutine(FlushLoop());
            }
        }

        protected LoggerStream(float flushInterval)
        {
            _flushInterval = flushInterval;
        }

        public void Write(string line, LogSettings kinds)
        {
            // LogSettings.None always passes; any other kinds pass when they share at least one
            // bit with Settings.
            if (kinds != LogSettings.None && (Settings & kinds) == 0) return;
            lock (_lines) _lines.Add(line);
            if (_scheduler == null || _flushInterval <= 0) Flush();
        }

        public void Flush()
        {
            string[] lines;
            // Lines are copied and cleared under the lock and written after it, so writers do not
            // wait on WriteLines. Nothing is written when the buffer is empty.
            lock (_lines)
            {
                if (_lines.Count == 0) return;
                lines = _lines.ToArray();
                _lines.Clear();
            }
            WriteLines(lines);
        }

        protected abstract void WriteLines(IList<string> lines);

        private IEnumerator FlushLoop()
        {
            var scheduler = _scheduler;
            // After the loop ends, any lines still buffered wait for the next Flush call.
            while (_scheduler == scheduler)
            {
                yield return scheduler.WaitSeconds(_flushInterval);
                Flush();
            }
        }
    }
}
