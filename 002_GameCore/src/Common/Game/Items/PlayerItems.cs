using System;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// The items a player brought into the match, one per slot (synced to the player itself), and
    /// their use.
    /// </summary>
    public class PlayerItems : GameInstanceStateComplex
    {
        public readonly List<Cell<BaseItem>> slots = new List<Cell<BaseItem>>();

        public PlayerItems(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void AddItem(BaseItem item, int slot)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the item (on the player's own request).
        /// </summary>
        public void TriggerItem(BaseItem item)
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
