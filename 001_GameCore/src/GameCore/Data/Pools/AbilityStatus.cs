namespace GameCore.Data.Pools
{
    /// <summary>
    /// Why an ability can or cannot be used on a target (AbilityCheckResult.status).
    /// </summary>
    public enum AbilityStatus
    {
        Available,
        Active,
        NotReady,
        OutOfReach,
        IsDone
    }
}
