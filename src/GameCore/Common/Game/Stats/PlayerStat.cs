namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// What a player is rewarded for in a match (EndGameMessage.stats and the match result are
    /// keyed by it): the survivors' stats from 1, the maniac's from 101, as the rewards screen
    /// reads them.
    /// </summary>
    public enum PlayerStat
    {
        SurvivorHeal = 1,
        SurvivorFree = 2,
        SurvivorRepair = 3,
        SurvivorOpenGate = 4,
        SurvivorEscape = 5,
        SurvivorEscapeOther = 6,
        SurvivorWin = 7,

        ManiacHit = 101,
        ManiacCatch = 102,
        ManiacKill = 103,
        ManiacDoor = 104,
        ManiacGenerator = 105,
        ManiacWin = 106,
        ManiacGate = 107
    }
}
