/*
 * Builds an item by type name: a data.name of "Map" becomes GameCore.Common.Game.Items.Map, which
 * is given data and data.parameters.
 */
using GameCore.Tools;

namespace GameCore.Common.Game.Items
{
	public static class ItemFactory
	{
		public static BaseItem CreateItem(ItemData data)
		{
			return ReflectionUtil.Instantiate<BaseItem>("GameCore.Common.Game.Items." + data.name, data, data.parameters);
		}
	}

}
