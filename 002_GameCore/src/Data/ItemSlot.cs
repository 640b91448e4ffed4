using System;

namespace GameCore.Data
{
    /// <summary>
    /// An item slot of a player as it goes into a match: the item id (0 for an empty slot), how
    /// many, whether it is never used up, and the item's level.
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
