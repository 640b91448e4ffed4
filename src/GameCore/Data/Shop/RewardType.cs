namespace GameCore.Data.Shop
{
    /// <summary>
    /// What a shop reward gives.
    /// </summary>
    public enum RewardType
    {
        Item,
        Character
    }
}
