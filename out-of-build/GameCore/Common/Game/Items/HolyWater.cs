/*
 * Autocast item that shares the ThrowGrenade ability with Grenade. InitEffect runs only in the
 * carrier's active state; it spends a unit and puts a HolyWaterEffect with speed and a
 * SkillsDisablingEffect on the first maniac. Both effects last duration and both get 0.5 as their
 * extra argument.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Items
{
	public class HolyWater : ConsumableItemAutocast
	{
		public float duration;
		public float speed;

		private ThrowGrenade ability;

		public HolyWater( ItemData data ) : base( data ) { }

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

			// The effects go on this first maniac only.
			var trg = GameLogic.maniacs.FirstMatch(); // НЕ ОЧЕНЬ ЗДОРОВО, НО НУЖНО УЧИТЫВАТЬ ЧТО МАНЬЯКИ МОГУТ БЫТЬ РАЗНЫМИ ЗАВТРА

			EffectProcessor.ApplyEffect( trg, new HolyWaterEffect( speed ), duration, 0.5f );
			EffectProcessor.ApplyEffect( trg, new SkillsDisablingEffect(), duration, 0.5f );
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
