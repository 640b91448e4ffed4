using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The price of a skill level (GameConfig.CharacterSkillLevel): silver and upgrade time in seconds.
    /// </summary>
    public class CharacterSkillLevelUpgrade
    {
        public readonly int silver;
        public readonly int upgradeTime;

        public CharacterSkillLevelUpgrade(GameConfig.Types.CharacterSkillLevel row)
        {
            silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }
    }
}
