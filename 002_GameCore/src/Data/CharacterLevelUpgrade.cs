using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of a character level (GameConfig.CharacterLevel): silver and upgrade time in seconds.
    /// </summary>
    public class CharacterLevelUpgrade
    {
        public readonly int silver;
        public readonly int upgradeTime;

        public CharacterLevelUpgrade(GameConfig.Types.CharacterLevel row)
        {
            silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }
    }
}
