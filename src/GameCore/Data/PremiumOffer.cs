using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A premium offer (GameConfig.PremiumOffer): its group, how long it lasts, the reward bonus
    /// (percent) it gives, and its price in gold or as a store product (googleId).
    /// </summary>
    public class PremiumOffer
    {
        public readonly int id;
        public readonly int group;
        public readonly int duration;
        public readonly int rewardBonus;
        public readonly int goldPrice;
        public readonly string googleId;

        public PremiumOffer(int id, GameConfig.Types.PremiumOffer row)
        {
            this.id = id;
            group = row.Group;
            duration = row.Duration;
            rewardBonus = row.RewardBonus;
            goldPrice = row.GoldPrice;
            googleId = row.GoogleId;
        }
    }
}
