using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac's hit on a generator, which takes repair progress off it.
    /// </summary>
    // Usable only while the power is off; a generator partly repaired and not finished is a target; each strike
    // takes a little more than 1/hits of its repair (twice that for a critical strike, by the CriticalGen chance); the
    // strike that empties it makes it explode and ends the ability.
    public class BreakGenerator : BaseHit
    {
        public BreakGenerator(AbilityData data) : base(data)
        {
            preRecover = 1f;
        }

        public override bool needReturnAfterTriggerAnotherAbility => true;
        public override bool mayReturnAfterTriggerThisAbility => false;
        public override bool remoteWalking => true;
        public override bool useAnchorPoint => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool canBeCanceledFromJoystick => true;
        public override bool revertUIProgress => true;

        public override float range => 2.5f;
        public override float cooldown => 1;
        public override float prepare => 0.5f;

        public override float GetRecover()
        {
            return 1;
        }

        public override ICell<bool> IsSilent => _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>());

        protected override ICell<bool> Check_IsActive()
        {
            return UpdateGraph.Add(level.powerOn.MapInGraph(UpdateGraph, powerOn => !powerOn));
        }

        protected override List<GameInstance> CollectTargets()
        {
            return level.generators.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new BreakGeneratorTargetStatus(this, target, parentGraph);
        }

        public override HitResultTypes CheckHitResult(GameInstance target)
        {
            var result = base.CheckHitResult(target);
            if (result == HitResultTypes.SimpleHit && level.random.RollWithChance(carrier.GetProperty(CharacterPropertyEnum.CriticalGen).value))
                return HitResultTypes.CriticalHit;
            return result;
        }

        protected override void HitResult()
        {
            base.HitResult();
            if (_hit.value != HitResultTypes.SimpleHit && _hit.value != HitResultTypes.CriticalHit)
                return;

            var generator = (Generator) CurrentTargetStatus.value.Target;
            if (!(isServer || isBot)) return;

            // A little above 1/hits, so that hits strikes empty a full generator despite rounding.
            var power = 1.01f / generator.hits;
            if (_hit.value == HitResultTypes.CriticalHit) power *= 2f;
            generator.Hit(power, carrier);

            if (generator.repairProgress.value <= 0f)
            {
                generator.repairProgress.value = 0f;
                generator.Explode(true);
            }
        }

        public class BreakGeneratorTargetStatus : BaseAbilityTargetStatus
        {
            public BreakGeneratorTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                var generator = (Generator) Target;
                return UpdateGraph.Add(generator.repaired.MergeInGraph(UpdateGraph, generator.repairProgress,
                    (repaired, progress) => !repaired && progress > 0f));
            }

            protected override ICell<bool> Check_IsDone()
            {
                return UpdateGraph.Add(((Generator) Target).repairProgress.MapInGraph(UpdateGraph, progress => progress <= 0f));
            }

            protected override ICell<float> Check_Progress()
            {
                return UpdateGraph.Add(((Generator) Target).repairProgress.MapInGraph(UpdateGraph, progress => 1f - progress));
            }
        }
    }
}
