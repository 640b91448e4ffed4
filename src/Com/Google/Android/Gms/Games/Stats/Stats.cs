using Com.Google.Android.Gms.Common.Api;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// The pending result is typed to the result object, not this interface.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Result
    {
        PlayerStats getPlayerStats();
    }
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject>
            loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool
                arg_bool_2);
    }
}
