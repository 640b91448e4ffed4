/*
 * Uses up one unit of amount per apply, before the shared cooldown and autocast handling.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class ConsumableItem : BaseItem
	{
		public ConsumableItem( ItemData data ) : base( data )
		{
		}

		protected override void ApplyInner()
		{
			amount.value -= 1;

			base.ApplyInner();
		}
	}

}
