namespace GameCore.Data
{
    /// <summary>
    /// A player's state in a match. The order is a priority: PlayerObject takes the highest state
    /// among its state effects, and the map status compares states by value (higher is worse).
    /// </summary>
    public enum PlayerState
    {
        Normal,
        Adrenaline,
        Wounded,
        Stunned,
        Locked,
        Dead,
        Escaped,
        Disconnected
    }
}
