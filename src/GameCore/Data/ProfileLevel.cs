using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A profile level (GameConfig.Level): the experience it takes and the reward for reaching it.
    /// </summary>
    public class ProfileLevel
    {
        public readonly int experience;
        public readonly CurrencyReward reward;

        public ProfileLevel(GameConfig.Types.Level row)
        {
            experience = row.Exp;
            reward = new CurrencyReward(row.Reward);
        }
    }
}
