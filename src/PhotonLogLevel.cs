/// <summary>
/// Log level for the BenchmarkPeer/PhotonPeer class of PUN. Default: ErrorsOnly.
/// </summary>
/// <remarks>
/// This is basically a subset of the log-level available in the PhotonPeer, but still a LOT. These options are for convenience.
///
/// It doesn't make sense in an actual game to log, lets say, every package or certain details but you might need more insights
/// depending on the current issue you have to debug.
/// </remarks>
public enum PhotonLogLevel
{
    /// <summary>Just log errors. This is the default log-level.</summary>
    ErrorsOnly = 0,

    /// <summary>Most useful log-level for development: Errors and warnings.</summary>
    Informational = 1,

    /// <summary>The most precise log-level. Logs almost everything. Useful for debugging connection issues.</summary>
    Full = 2
}
