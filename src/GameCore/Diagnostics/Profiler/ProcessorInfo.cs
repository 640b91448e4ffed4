using System.Diagnostics;

namespace GameCore.Diagnostics.Profiler
{
    /// <summary>
    /// Where a match spends its processor time: the time of each tick, and within it the time of
    /// reading the inputs and of sending the updates.
    /// </summary>
    public class ProcessorInfo
    {
        public readonly Stopwatch Inputs = new Stopwatch();
        public readonly Stopwatch Updates = new Stopwatch();
        public readonly Stopwatch Ticks = new Stopwatch();

        public void StartTick()
        {
            Ticks.Start();
        }

        public void EndTick()
        {
            Ticks.Stop();
        }
    }
}
