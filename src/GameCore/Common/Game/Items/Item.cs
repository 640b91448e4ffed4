namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// The item id of a player's slot as a match reads it (PlayerData.items): Null is an empty slot.
    /// </summary>
    public enum Item
    {
        Null = 0
    }
}
