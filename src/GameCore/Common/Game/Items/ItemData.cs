using System.Collections.Generic;
using GameCore.Data;
using GameCore.Net.Rest;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// An item of the config (GameConfig.Item): its name (also the name of its prefab and icon),
    /// the profile level that unlocks it, its crafting time in minutes and weight on a workbench,
    /// its role and its parameters by item level. title and description are its localization
    /// terms.
    /// </summary>
    public class ItemData
    {
        public readonly int id;
        public readonly string name;
        public readonly int unlockLevel;
        public readonly int creationTime;
        public readonly int weight;
        public readonly Role role;
        public readonly bool ready;
        public readonly Dictionary<int, ItemLevel> levels = new Dictionary<int, ItemLevel>();

        public ItemData(int id, GameConfig.Types.Item row)
        {
            this.id = id;
            name = row.Name;
            unlockLevel = row.UnlockLevel;
            creationTime = row.CreationTime;
            weight = row.Weight;
            role = (Role) (int) row.Role;
            ready = row.Ready;
            foreach (var kv in row.Levels)
                levels[kv.Key] = new ItemLevel(kv.Value);
        }

        public string title
        {
            get { return "Item_title_" + id; }
        }

        public string description
        {
            get { return "Item_description_" + id; }
        }
    }
}
