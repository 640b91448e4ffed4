/*
 * Marker type that BaseItem.ApplyInner checks to keep the item active after use.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class ConsumableItemAutocast : BaseItem
	{
		public ConsumableItemAutocast( ItemData data )
			: base( data )
		{
		}
	}

}
