/*
 * Spends one charge of the item on an active carrier and applies two speed effects, a speedup and
 * a hangover. The cooldown is read from the carrier's UseEnergyDrink ability, which AddItem looks
 * up.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class EnergyDrink : BaseItem
	{
		public float speedup;
		public float speedupDuration;

		public float hangover;
		public float hangoverDuration;

		private UseEnergyDrink ability;

		public EnergyDrink( ItemData data ) : base( data )
		{
		}

		public override ICell<float> GetCooldown
		{
			get
			{
				// This is null until AddItem has found the ability on the carrier.
				return ability == null ? null : ability.cooldownCell;
			}
		}

		public void InitEffect()
		{
			if( !carrier.state.isActiveState.value )
				return;

			// The one charge of a use, whether the ability or ApplyInner calls this.
			amount.value -= 1;

			// The hangover gets speedupDuration as its last argument, where the speedup below gets
			// 0f.
			EffectProcessor.ApplyEffect( carrier, new SpeedModifyEffect( hangover, new string[] { "normal", "wounded" } ), hangoverDuration, speedupDuration );
			EffectProcessor.ApplyEffect( carrier, new EnergyDrinkEffect( speedup, new string[] { "normal", "wounded" } ), speedupDuration, 0f );
		}

		protected override void AddItem()
		{
			ability = carrier.GetAbility<UseEnergyDrink>( false );
		}

		protected override void RemoveItem()
		{
			// Cancel runs before the base removal.
			Cancel();
			base.RemoveItem();
		}

		protected override void ApplyInner()
		{
			// If the carrier is inactive, this return also skips base.ApplyInner.
			if( !carrier.state.isActiveState.value )
				return;

			InitEffect();

			base.ApplyInner();
		}
	}
}
