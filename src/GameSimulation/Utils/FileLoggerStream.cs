/*
 * Writes each batch of LoggerStream lines to one file by appending, so earlier contents stay;
 * File.AppendAllLines creates the file when it is absent.
 */
using System.Collections.Generic;
using System.IO;

namespace GameSimulation.Utils
{
    /// <summary>
    /// Appends log lines to a file.
    /// </summary>
    public class FileLoggerStream : LoggerStream
    {
        private readonly string _path;

        public FileLoggerStream(string path, float flushInterval = 0f) : base(flushInterval)
        {
            _path = path;
        }

        protected override void WriteLines(IList<string> lines)
        {
            File.AppendAllLines(_path, lines);
        }
    }
}
