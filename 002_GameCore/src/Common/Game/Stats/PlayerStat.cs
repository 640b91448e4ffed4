namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// What a player is rewarded for in a match (EndGameMessage.stats and the match result are
    /// keyed by it).
    /// </summary>
    public enum PlayerStat
    {
        SurvivorHeal,
        SurvivorFree,
        SurvivorRepair,
        SurvivorOpenGate,
        ManiacDoor
    }
}
