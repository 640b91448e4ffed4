using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// What a reward gives (GameConfig.CurrencyReward); a missing reward gives nothing.
    /// </summary>
    public class CurrencyReward
    {
        public readonly int gold;
        public readonly int silver;
        public readonly int exp;
        public readonly int fragments;

        public CurrencyReward(GameConfig.Types.CurrencyReward row)
        {
            if (row == null)
                return;
            gold = row.Gold;
            silver = row.Silver;
            exp = row.Exp;
            fragments = row.Fragments;
        }
    }
}
