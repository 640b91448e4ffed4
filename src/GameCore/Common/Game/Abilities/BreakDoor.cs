/*
 * Implements an ability that damages a level's doors until they are destroyed. Every door in the
 * level is a candidate target, and a nested target status keeps reactive cells: a door is valid
 * while neither destroyed nor opened, done once destroyed, and progress is one minus its hp.
 * CheckHitResult decides the hit, then HitResult applies the damage and sends the hit signal.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using GameCore.Tools;

namespace GameCore.Common.Game.Abilities
{
	public class BreakDoor : BaseHit
	{
		public override bool needReturnAfterTriggerAnotherAbility => true;
		public override bool mayReturnAfterTriggerThisAbility => false;
		public override bool remoteWalking => true;
		public override bool useAnchorPoint => true;

		public override float range => 2.5f;
		public override float cooldown => 1;
		public override float prepare => 0.5f;

		public override float GetRecover()
		{
			return 1;
		}

		protected override CharacterPropertyEnum Property => CharacterPropertyEnum.break_door;

		/// <summary>
		/// Created on first read and cached in _isSilent, so later reads share one cell.
		/// </summary>
		public override ICell<bool> IsSilent => _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>());

		protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
		{
			return new BreakDoorTargetStatus(this, target, parentGraph);
		}

		public override bool repeatable => true;
		public override bool needsStatusObject => true;
		public override bool canBeCanceledFromJoystick => true;

		protected override ICell<bool> Check_IsActive()
		{
			return StaticCell<bool>.Intern(true);
		}


		public class BreakDoorTargetStatus : BaseAbilityTargetStatus
		{
			public BreakDoorTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) :
				base(ability, target, parentGraph)
			{
			}

			protected override ICell<bool> Check_IsTargetValid()
			{
				var door = ((Door) Target);
				// Merged in UpdateGraph, so validity recomputes when either flag changes.
				return door.destructed.MergeInGraph(UpdateGraph, door.opened, (destr, opened) => !destr && !opened);
			}

			protected override ICell<bool> Check_IsDone()
			{
				var door = ((Door) Target);
				return door.destructed.MapInGraph(UpdateGraph, dest => dest);
			}

			protected override ICell<float> Check_Progress()
			{
				var door = ((Door) Target);
				// With hp at 0.25, progress reads 0.75.
				return door.hp.MapInGraph(UpdateGraph, val => 1 - val);
			}

			public override ICell<bool> IsTargetVisiblilityValid
			{
				get
				{
					// The carrier as its own target is always visible; otherwise only the
					// AbilityBlockWithoutDoors bits block it, and the built cell is cached.
					return _isTargetVisiblilityValid ?? (_isTargetVisiblilityValid = Target == Ability.carrier
						       ? StaticCell<bool>.Intern(true)
						       : Ability.carrier.level.LevelVisibility.GetVisibilityCell(Ability.carrier, Target)
						               .Map(
							               visibility =>
								               (visibility & VisibilityBlock.AbilityBlockWithoutDoors) == 0));
				}
			}
		}

		public BreakDoor(AbilityData data) : base(data)
		{
			preRecover = 1;
		}


		public override HitResultTypes CheckHitResult(GameInstance target)
		{
			// A null target stays null and yields Miss, while a target that is not a Door would
			// throw here.
			var t = (Door) target;

			if (t == null)
				return HitResultTypes.Miss;
				
			if (!t.opened.value
			    && CurrentTargetStatus.value != null
			    && CurrentTargetStatus.value.IsTargetWithinAvailableRange.value)
				return HitResultTypes.SimpleHit;

			return HitResultTypes.Miss;
		}

		protected override void HitResult()
		{
			base.HitResult();
			if (_hit.value != HitResultTypes.SimpleHit)
				return;

			var t = (Door) CurrentTargetStatus.value.Target;
			// Only the server or a bot changes door hp and credits ManiacDoor, while
			// hitStream.Send below runs on every peer.
			if (isServer || isBot)
			{
				t.Hit(PropertyPower / PropertyCost, carrier);
				if (t.destructed.value)
				{
					carrier.PlayerStats.AddStat(PlayerStat.ManiacDoor, 1);
				}
			}
			t.hitStream.Send(carrier);
		}

		protected override List<GameInstance> CollectTargets()
		{
			return level.doors.ConvertAll<Door, GameInstance>(val => val);
		}
	}
}
