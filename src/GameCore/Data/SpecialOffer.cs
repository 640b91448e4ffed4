using System.Collections.Generic;
using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A special offer of the config (GameConfig.SpecialOffer): the store product it is sold as
    /// (googleId) and what it gives (gold, silver, items by id with their counts, characters,
    /// fragments, experience); group orders the offers and condition says when one is shown.
    /// </summary>
    public class SpecialOffer
    {
        public readonly int id;
        public readonly string googleId;
        public readonly int gold;
        public readonly int silver;
        public readonly Dictionary<int, int> items;
        public readonly List<int> characters;
        public readonly int fragments;
        public readonly int exp;
        public readonly int group;
        public readonly int condition;

        public SpecialOffer(int id, GameConfig.Types.SpecialOffer row)
        {
            this.id = id;
            googleId = row.GoogleId;
            gold = row.Gold;
            silver = row.Silver;
            items = new Dictionary<int, int>(row.Items);
            characters = new List<int>(row.Characters);
            fragments = row.Fragments;
            exp = row.Exp;
            group = row.Group;
            condition = row.Condition;
        }
    }
}
