using System.Collections.Generic;

namespace GameSimulation.Utils
{
    /// <summary>
    /// Writes log lines to a console (the client's, or the host's log).
    /// </summary>
    public class ConsoleLoggerStream : LoggerStream
    {
        private readonly IConsole _console;

        public ConsoleLoggerStream(IConsole console, float flushInterval = 0f) : base(flushInterval)
        {
            _console = console;
        }

        protected override void WriteLines(IList<string> lines)
        {
            foreach (var line in lines) _console.Log(line);
        }
    }
}
