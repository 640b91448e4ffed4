using System.Collections.Generic;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
	/// <summary>
	/// Self-heal while Locked. It still consumes FirstAid through HealSelf and is still blocked by
	/// another player's Heal.
	/// </summary>
	public class HealSelfLocked : HealSelf
	{
		protected override ICell<bool> Check_IsActive()
		{
			return carrier.GetPropertyAny<IAllowProperty<IHealSelfLockedAction>>(prop => prop.Allow.value);
		}

		protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
		{
			return new HealSelfLockedTargetStatus(this, target, parentGraph);
		}

		protected override ICell<bool> Check_IsCarrierInValidState()
		{
			return base.Check_IsCarrierInValidState()
				.MergeInGraph(UpdateGraph, carrier.level.LevelAbilities.IsTargetOfAbility<Heal>(carrier),
					(stateValid, healByOther) => stateValid && !healByOther);
		}

		public override bool needsStatusObject
		{
			get { return true; }
		}

		public override bool needsSelfStatusObject
		{
			get { return false; }
		}

		public override bool canBeCanceledFromJoystick
		{
			get { return true; }
		}

		public override float range
		{
			get { return 0.5f; }
		}

		protected override CharacterPropertyEnum Property
		{
			get { return CharacterPropertyEnum.heal_self; }
		}

		public HealSelfLocked(AbilityData data) : base(data)
		{
		}

		protected override void SetAllowedStates()
		{
			// Base is not called, so HealSelf's Wounded is not added here and only Locked is
			// allowed.
			carrierAllowedStates.Add(PlayerState.Locked);
		}

		protected override List<GameInstance> CollectTargets()
		{
			return new List<GameInstance>(){carrier};
		}

		/// <summary>
		/// Derives from HealTargetStatus, so completion still means the carrier's state becomes
		/// Normal.
		/// </summary>
		public class HealSelfLockedTargetStatus : HealTargetStatus
		{
			public HealSelfLockedTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(
				ability, target, parentGraph)
			{
			}

			protected override ICell<bool> Check_IsTargetValid()
			{
				var player = (PlayerObject) Target;
				// Locked alone is not enough. The WoundedEffect must also be active, and a change
				// in either cell re-evaluates the result.
				return player.state
					.MergeInGraph(UpdateGraph, player.PlayerEffects.WoundedEffect.active,
						(state, wounded) => state == PlayerState.Locked & wounded);
			}
		}
	}
}
