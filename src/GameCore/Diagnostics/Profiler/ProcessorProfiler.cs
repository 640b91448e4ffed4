/*
 * Hands out a fresh ProcessorInfo on each call and keeps no instances itself.
 */
namespace GameCore.Diagnostics.Profiler
{
    public static class ProcessorProfiler
    {
        public static ProcessorInfo GetNewProfiler()
        {
            return new ProcessorInfo();
        }
    }
}
