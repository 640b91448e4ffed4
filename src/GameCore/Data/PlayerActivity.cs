namespace GameCore.Data
{
    /// <summary>
    /// What a player is busy with; the survivor animator gets it as an int.
    /// </summary>
    public enum PlayerActivity
    {
        Idle,
        Heal,
        Free,
        Repair,
        Open
    }
}
