/*
 * Autocast item for the carrier's UseInvisiblePotion ability. InitEffect runs only in the
 * carrier's active state; it spends a unit, cancels all of the carrier's abilities and then makes
 * the carrier invisible for invisibleDuration.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class InvisiblePotion : ConsumableItemAutocast
	{
		public float invisibleDuration;

		private UseInvisiblePotion ability;

		public InvisiblePotion( ItemData data ) : base( data ) { }

		public override ICell<float> GetCooldown
		{
			get
			{
				return ability == null ? null : ability.cooldownCell;
			}
		}

		public void InitEffect()
		{
			if( !carrier.state.isActiveState.value )
				return;

			amount.value -= 1;

			carrier.CancelAllAbilities(); // для фреймдропа на ипаде

			EffectProcessor.ApplyEffect( carrier, new InvisibleSurvivalEffect(), invisibleDuration, 0f );
		}

		protected override void AddItem()
		{
			ability = carrier.GetAbility<UseInvisiblePotion>( false );
		}

		protected override void RemoveItem()
		{
			// Cancel clears active and the use subscriptions before the base teardown.
			Cancel();
			base.RemoveItem();
		}
	}
}
