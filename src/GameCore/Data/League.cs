using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A league (GameConfig.League): the rating it starts at, the rating a win, a double win and a
    /// loss bring, and the reward bonus (percent) a character in it gives.
    /// </summary>
    public class League
    {
        public readonly int rating;
        public readonly int incExp;
        public readonly int inc2Exp;
        public readonly int decExp;
        public readonly int bonus;

        public League(GameConfig.Types.League row)
        {
            rating = row.Rating;
            incExp = row.IncExp;
            inc2Exp = row.Inc2Exp;
            decExp = row.DecExp;
            bonus = row.Bonus;
        }
    }
}
