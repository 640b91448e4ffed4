using System.Collections.Generic;
using GameCore.Net.Rest;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// An item's parameters at one item level (GameConfig.ItemLevel), and the skills (by id) that
    /// the level needs.
    /// </summary>
    public class ItemLevel
    {
        public readonly float duration;
        public readonly float cooldown;
        public readonly float param1;
        public readonly float param2;
        public readonly List<int> UnlockSkills;

        public ItemLevel(GameConfig.Types.ItemLevel row)
        {
            duration = row.Duration;
            cooldown = row.Cooldown;
            param1 = row.Param1;
            param2 = row.Param2;
            UnlockSkills = new List<int>(row.UnlockSkills);
        }
    }
}
