/*
 * Wraps the carrier's ShowManiac ability. AddItem fetches it and copies duration and this class's
 * own cooldown into it. ApplyInner and AnalizeAbility call its Analyze, and Cancel and RemoveItem
 * cancel it.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using UniRx;

namespace GameCore.Common.Game.Items
{
	public class Compass : BaseItem
	{
		public float duration;
		/// <summary>
		/// Hides BaseItem.cooldown. Only the ability gets this value, while BaseItem's own timer
		/// and ApplyInner keep using the base field.
		/// </summary>
		public new float cooldown;

		private ShowManiac ability;

		public Compass( ItemData data ) : base( data )
		{
		}

		public override ICell<float> GetCooldown
		{
			get
			{
				return ability == null ? null : ability.cooldownCell;
			}
		}

		protected override void ApplyInner()
		{
			// Outside the carrier's active state nothing happens, not even a cooldown restart.
			if( !carrier.state.isActiveState.value )
				return;

			ability.Analyze( true, true );
			base.ApplyInner();

			active.value = false; // смерть / переход делает анализ в активном состоянии, последующий в неактивном но с коррутиной. поэтому здесь выключаем (тут отловить и при оглушении)
		}

		public override bool AnalizeAbility()
		{
			return ability.Analyze( true, false );
		}

		public override void Cancel()
		{
			base.Cancel();
			ability.Cancel();
		}

		protected override void AddItem()
		{
			ability = carrier.GetAbility<ShowManiac>( false );
			ability.duration = duration;
			ability.cooldown = cooldown;
		}

		protected override void RemoveItem()
		{
			Cancel();
			ability = null;
			base.RemoveItem();
		}
	}
}
