using System;

namespace GameCore.Common.Game.Items
{
    public static class ItemFactory
    {
        /// <summary>
        /// The item of the config's item id, made as the item class its config names.
        /// </summary>
        public static BaseItem CreateItem(int itemId)
        {
            throw new NotImplementedException();
        }
    }
}
