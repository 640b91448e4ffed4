using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of an item level (GameConfig.ItemUpgradeLevel): silver and upgrade time in minutes.
    /// </summary>
    public class ItemLevelUpgrade : IUpgradable
    {
        public readonly int upgradeTime;

        public ItemLevelUpgrade(GameConfig.Types.ItemUpgradeLevel row)
        {
            Silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }

        public int Silver { get; private set; }
    }
}
