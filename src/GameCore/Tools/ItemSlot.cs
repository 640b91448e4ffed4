using System;

namespace GameCore.Tools
{
    /// <summary>
    /// An item slot of a player as it goes into a match (PlayerData.items): the item id (0 for an
    /// empty slot), how many, whether it is never used up, and the item's level. Not the profile's
    /// ProfileModel.ItemSlot.
    /// </summary>
    [Serializable]
    public class ItemSlot
    {
        public int item;
        public int count;
        public bool unlimited;
        public int level;
    }
}
