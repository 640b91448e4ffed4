using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of a skill level (GameConfig.CharacterSkillLevel): silver and upgrade time in minutes.
    /// </summary>
    public class CharacterSkillLevelUpgrade : IUpgradable
    {
        public readonly int upgradeTime;

        public CharacterSkillLevelUpgrade(GameConfig.Types.CharacterSkillLevel row)
        {
            Silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }

        public int Silver { get; private set; }
    }
}
