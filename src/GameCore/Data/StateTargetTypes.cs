namespace GameCore.Data
{
    /// <summary>
    /// Who a state is sent to: every player, the players within its delivery range, or only the
    /// player that is the instance itself.
    /// </summary>
    public enum StateTargetTypes
    {
        All,
        AllInRange,
        OnlyLocal
    }
}
