namespace GameCore.Data
{
    /// <summary>
    /// Whether a player in a room is ready to start the match.
    /// </summary>
    public enum PlayerReadyState
    {
        NotReady,
        Ready
    }
}
