using System;
using System.Collections.Generic;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
	/// <summary>
	/// Self-heal for a wounded carrier. Each use consumes a FirstAid item.
	/// </summary>
	public class HealSelf : Heal
	{
		public override Type consumeItemOnUse { get { return typeof (FirstAid); } }

		protected override ICell<bool> Check_IsActive()
		{
			// Active only while some carrier property allows IHealSelfAction.
			return carrier.GetPropertyAny<IAllowProperty<IHealSelfAction>>(prop => prop.Allow.value);
		}

		protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
		{
			return new HealSelfTargetStatus(this, target, parentGraph);
		}

		protected override ICell<bool> Check_IsCarrierInValidState()
		{
			// Invalid while another player's Heal targets the carrier, so self-heal and a
			// teammate's heal never run on the carrier together.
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

		public HealSelf(AbilityData data) : base(data)
		{
		}

		protected override void SetAllowedStates()
		{
			// Base is not called, so this class adds only Wounded.
			carrierAllowedStates.Add(PlayerState.Wounded);
		}

		protected override List<GameInstance> CollectTargets()
		{
			return new List<GameInstance>(){carrier};
		}

		public class HealSelfTargetStatus : HealTargetStatus
		{
			public HealSelfTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
			{
			}

			protected override ICell<bool> Check_IsTargetValid()
			{
				// Unlike Heal, the target's current ability is not checked here, because the
				// target is the carrier itself.
				var player = (PlayerObject) Target;
				return player.state.MapInGraph(UpdateGraph, state => state == PlayerState.Wounded);
			}
		}
	}
}
