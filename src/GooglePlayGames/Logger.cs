namespace GooglePlayGames
{
    /// <summary>
    /// Progress is a double, and the callback reports success as a bool.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}
