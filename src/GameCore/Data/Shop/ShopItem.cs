using System.Collections.Generic;

namespace GameCore.Data.Shop
{
    /// <summary>
    /// A lot of the shop: its price in gold and what it gives; the first reward decides its
    /// category (see ShopController.GetShopItems).
    /// </summary>
    public class ShopItem
    {
        public int id;
        public int price;
        public int level;
        public Role role;
        public List<Reward> rewards = new List<Reward>();

        /// <summary>
        /// One thing a lot gives: amount of the item or character customId.
        /// </summary>
        public class Reward
        {
            public RewardType type;
            public int customId;
            public int amount;
        }
    }
}
