using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Heals another wounded survivor. The target's healProgress drives the progress bar, and the
    /// heal is done once the target is back to Normal.
    /// </summary>
    public class Heal : BaseProgressAbility
    {
        public override bool remoteWalking { get { return true; } }
        public override bool repeatable { get { return true; } }

        public override bool useTweenFillProgress
        {
            get { return true; }
        }

        public override bool needsSelfStatusObject
        {
            get { return true; }
        }

        public override bool needsStatusObject
        {
            get { return true; }
        }

        public override float range
        {
            get { return 1.5f; }
        }

        protected override ICell<bool> Check_IsActive()
        {
            return StaticCell<bool>.Intern(true);
        }

        protected override CharacterPropertyEnum Property
        {
            get { return CharacterPropertyEnum.heal; }
        }

        public override PlayerActivity activity
        {
            get { return PlayerActivity.Heal; }
        }

        public Heal(AbilityData data)
            : base(data)
        {
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new HealTargetStatus(this, target, parentGraph);
        }

        protected override List<GameInstance> CollectTargets()
        {
            // ToList makes a new list, so removing the carrier leaves level.survivors untouched
            // and keeps the carrier out of its own targets.
            var list = level.survivors.ToList();
            list.Remove(carrier);
            return list.ConvertAll(val => (GameInstance)val);
        }

        public override bool NeedItemConsumingBeforeUse()
        {
            // No item is consumed while the carrier already has a HealItemEffect.
            return !carrier.PlayerEffects.HasEffect<HealItemEffect>();
        }

        public class HealTargetStatus : BaseAbilityTargetStatus
        {
            public HealTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null)
                : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                // The cast throws if a target is not a PlayerObject.
                var player = (PlayerObject)Target;
                // The target is valid only while it runs no ability of its own and is Wounded.
                // Either cell changing re-evaluates this.
                return player.PlayerAbilities.CurrentAbility.MapInGraph(UpdateGraph, curAbility => curAbility == null)
                    .MergeInGraph(UpdateGraph, player.state, (prev, state) => prev && state == PlayerState.Wounded);
            }

            protected override ICell<bool> Check_IsDone()
            {
                var player = (PlayerObject)Target;
                // Completion is tied to the target's state, not to progress reaching a given
                // value.
                return player.state.MapInGraph(UpdateGraph, state => state == PlayerState.Normal);
            }

            protected override ICell<float> Check_Progress()
            {
                return ((PlayerObject)Target).healProgress;
            }
        }
    }
}
