namespace GameSimulation.Utils
{
    /// <summary>
    /// Where a log line is written (the client's console, the server host).
    /// </summary>
    public interface IConsole
    {
        void Log(string text);
    }
}
