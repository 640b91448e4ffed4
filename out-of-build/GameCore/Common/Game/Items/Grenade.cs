/*
 * Autocast item driving the carrier's ThrowGrenade ability. InitEffect spends a unit and stuns the
 * first entry of GameLogic.maniacs. It does nothing outside the carrier's active state.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Items
{
	public class Grenade : ConsumableItemAutocast
	{
		public float stunDuration;

		private ThrowGrenade ability;

		public Grenade( ItemData data ) : base( data ) { }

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

			var trg = GameLogic.maniacs.FirstMatch(); // НЕ ОЧЕНЬ ЗДОРОВО, НО НУЖНО УЧИТЫВАТЬ ЧТО МАНЬЯКИ МОГУТ БЫТЬ РАЗНЫМИ ЗАВТРА

			// Both stun modifiers default to 0 and are added to 1. With carrier 0.2, target -0.1
			// and stunDuration 3, the stun lasts 3 × 1.1 = 3.3.
			var repSlowRate = 1 + carrier.GetModifier( "stun.duration", 0f ) + trg.GetModifier( "stun.duration", 0f );
			EffectProcessor.ApplyEffect( trg, new StunEffect(), stunDuration * repSlowRate, 0f );
		}

		protected override void AddItem()
		{
			ability = carrier.GetAbility<ThrowGrenade>( false );
		}

		protected override void RemoveItem()
		{
			Cancel();
			base.RemoveItem();
		}
	}
}
