// Stand-in for the Google Play services (Com.Google.Android.Gms) Java bindings that the repo's
// Com/Google/Android/Gms files name in their signatures; nothing reads a member of them. The constraint
// "where R : Result" of PendingResult is left out: Result is declared in the game's own files.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
