namespace GameCore.Data
{
    /// <summary>
    /// What a drop on the map holds.
    /// </summary>
    public enum DropEntityTypes
    {
        Item,
        Gold
    }
}
