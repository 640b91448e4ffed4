using System;

namespace GameSimulation.Utils
{
    /// <summary>
    /// The kinds of a log line; a logger stream writes the lines of the kinds its Settings hold.
    /// </summary>
    [Flags]
    public enum LogSettings
    {
        None = 0,
        D = 1,
        L = 2,
        Test = 4
    }
}
