namespace GameCore.UI.Common
{
    /// <summary>
    /// Active is zero, so a default star is Active.
    /// </summary>
    public enum RatingStarState
    {
        Active,
        Disactive
    }
}
