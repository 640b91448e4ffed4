/*
 * Item that, when applied to a player, starts a DrakulaCloakEffect on them, lasting for the item's
 * duration value.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class DraculaCloak : ManiacInvisibleItem
	{
		public DraculaCloak (ItemData data) : base (data)
		{
		}

		protected override void ApplyInternal(PlayerObject target)
		{
			target.PlayerEffects.StartEffect<DrakulaCloakEffect>(duration);
		}
	}
}
