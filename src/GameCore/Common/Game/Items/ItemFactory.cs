using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Items
{
    public static class ItemFactory
    {
        /// <summary>
        /// The item of the config's item id, made as the item class its config names
        /// ("GameCore.Common.Game.Items." + name); null for an id the config does not have or a name
        /// no class has.
        /// </summary>
        public static BaseItem CreateItem(int itemId)
        {
            var data = Config.Inst.GetItemById(itemId);
            if (data == null) return null;
            return ReflectionUtil.Instantiate<BaseItem>("GameCore.Common.Game.Items." + data.name, data);
        }
    }
}
