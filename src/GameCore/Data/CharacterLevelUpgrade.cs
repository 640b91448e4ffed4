using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of a character level (GameConfig.CharacterLevel): silver and upgrade time in minutes.
    /// </summary>
    public class CharacterLevelUpgrade : IUpgradable
    {
        public readonly int upgradeTime;

        public CharacterLevelUpgrade(GameConfig.Types.CharacterLevel row)
        {
            Silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }

        public int Silver { get; private set; }
    }
}
