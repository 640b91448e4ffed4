namespace GameCore.Data
{
    /// <summary>
    /// The order in which a game instance's states are gathered, serialized and applied: every Pre
    /// state comes before every Normal state (within a phase, by field name).
    /// </summary>
    public enum GameInstanceStatePhase
    {
        Pre,
        Normal
    }
}
