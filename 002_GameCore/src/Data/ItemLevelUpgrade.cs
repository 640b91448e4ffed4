using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of an item level (GameConfig.ItemUpgradeLevel): silver and upgrade time in seconds.
    /// </summary>
    public class ItemLevelUpgrade
    {
        public readonly int silver;
        public readonly int upgradeTime;

        public ItemLevelUpgrade(GameConfig.Types.ItemUpgradeLevel row)
        {
            silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }
    }
}
