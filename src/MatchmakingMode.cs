/// <summary>Defines how a random matchmaking should find and create rooms. This has strong effects on how the rooms fill up!</summary>
public enum MatchmakingMode : byte
{
    /// <summary>Fills up rooms (oldest first) before starting new rooms.</summary>
    FillRoom = 0,

    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
    SerialMatching = 1,

    /// <summary>Joins a (fully) random room. Expect more rooms to be created and   each room to be used only once.</summary>
    RandomMatching = 2
}
