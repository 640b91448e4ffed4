/*
 * Wraps the carrier's ShowMap ability. AddItem fetches it and copies mapDistance, duration and
 * cooldown into it. ApplyInner runs its Analyze before the base cooldown restart, and Cancel and
 * RemoveItem cancel it.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using UniRx;

namespace GameCore.Common.Game.Items
{
	public class Map : BaseItem
	{
		public float mapDistance;
		public float duration;

		private ShowMap ability;

		public Map( ItemData data ) : base( data )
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
			// Unlike Compass, this runs without checking the carrier's active state.
			ability.Analyze( true, true );
			base.ApplyInner();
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
			ability = carrier.GetAbility<ShowMap>( false );
			ability.mapDistance = mapDistance;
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
