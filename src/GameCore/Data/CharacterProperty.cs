using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A character property of the config (GameConfig.CharacterProperty); id is its
    /// CharacterPropertyEnum value, attr the attribute that raises it (by coef), cost the cost of
    /// the action it measures, min and max its bounds.
    /// </summary>
    public class CharacterProperty
    {
        public readonly int id;
        public readonly string name;
        public readonly int attr;
        public readonly float coef;
        public readonly int cost;
        public readonly float min;
        public readonly float max;

        public CharacterProperty(int id, GameConfig.Types.CharacterProperty row)
        {
            this.id = id;
            name = row.Name;
            attr = row.Attr;
            coef = row.Coef;
            cost = row.Cost;
            min = row.Min;
            max = row.Max;
        }
    }
}
