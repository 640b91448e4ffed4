using System;
using System.Collections.Generic;

namespace GameSimulation.Utils
{
    /// <summary>
    /// Writes log lines to its streams. A line is given as a function, so nothing is built while
    /// the logger is Disabled.
    /// </summary>
    public class Logger : IDisposable
    {
        private readonly List<LoggerStream> _streams = new List<LoggerStream>();

        public bool Disabled;

        public Logger(params LoggerStream[] streams)
        {
            _streams.AddRange(streams);
        }

        public void Log(Func<string> line, params LogSettings[] kinds)
        {
            if (Disabled) return;
            var mask = LogSettings.None;
            foreach (var kind in kinds) mask |= kind;
            var text = line();
            foreach (var stream in _streams) stream.Write(text, mask);
        }

        public void RemoveAllStreams()
        {
            _streams.Clear();
        }

        public void Dispose()
        {
            foreach (var stream in _streams) stream.Flush();
            _streams.Clear();
        }
    }
}
