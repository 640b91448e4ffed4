/*
 * Plugs the generator-breaking hit into BaseHit. Check_IsActive says when the ability may run, and
 * CollectTargets offers every generator on the level. DestroyGeneratorTargetStatus tells, for each
 * generator, whether it can be hit, when the job is over and how far it has gone. HitResult
 * applies each landed strike, but only on the server or a bot; other clients leave the generator
 * untouched there.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac's hit that destroys a generator (destroyProgress), allowed by the Destruct skill.
    /// </summary>
    // Usable while the Destruct skill allows it (IAllowProperty<IDestroyGeneratorAction>) and the power is off; a
    // repaired generator is a target; each strike adds a little more than 1/hits to its destroyProgress; the strike that
    // fills it makes it explode and undoes its repair, which ends the ability.
    public class DestroyGenerator : BaseHit
    {
        public DestroyGenerator(AbilityData data) : base(data)
        {
            // preRecover and GetRecover are both fixed at 1, so recovery after a strike never
            // varies.
            preRecover = 1f;
        }

        public override bool needReturnAfterTriggerAnotherAbility => true;
        public override bool mayReturnAfterTriggerThisAbility => false;
        public override bool remoteWalking => true;
        public override bool useAnchorPoint => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool canBeCanceledFromJoystick => true;

        public override float range => 2.5f;
        public override float cooldown => 1;
        public override float prepare => 0.5f;

        public override float GetRecover()
        {
            return 1;
        }

        /// <summary>
        /// The silence cell is looked up on first read and cached in _isSilent.
        /// </summary>
        public override ICell<bool> IsSilent => _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>());

        protected override ICell<bool> Check_IsActive()
        {
            // The merged cell is true only while some Destruct property allows the action and the
            // level's power is off. It is added to UpdateGraph with the ability's other cells.
            return UpdateGraph.Add(carrier.GetPropertyAny<IAllowProperty<IDestroyGeneratorAction>>(prop => prop.Allow.value)
                .MergeInGraph(UpdateGraph, level.powerOn, (allowed, powerOn) => allowed && !powerOn));
        }

        protected override List<GameInstance> CollectTargets()
        {
            // Every generator is offered, repaired or not; the target status rejects the
            // unrepaired ones.
            return level.generators.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new DestroyGeneratorTargetStatus(this, target, parentGraph);
        }

        protected override void HitResult()
        {
            base.HitResult();
            // Misses and other outcomes deal no damage; a critical hit counts the same as a simple
            // one.
            if (_hit.value != HitResultTypes.SimpleHit && _hit.value != HitResultTypes.CriticalHit)
                return;
            if (!(isServer || isBot)) return;

            var generator = (Generator) CurrentTargetStatus.value.Target;
            // With hits = 4, each strike passes 1.01 / 4 = 0.2525, so the fourth strike brings the
            // total to 1.01 and sets off the explosion below. The extra 0.01 puts the last strike
            // at or above 1 even if float sums fall slightly short.
            generator.HitDestroy(1.01f / generator.hits, carrier);

            if (generator.destroyProgress.value >= 1f)
            {
                // Both progress values go back to 0 before Explode, so repair must start over from
                // the beginning.
                generator.destroyProgress.value = 0f;
                generator.repairProgress.value = 0f;
                generator.Explode(true);
            }
        }

        public class DestroyGeneratorTargetStatus : BaseAbilityTargetStatus
        {
            public DestroyGeneratorTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                return ((Generator) Target).repaired;
            }

            /// <summary>
            /// The target is valid exactly while it is repaired and done exactly when it is not.
            /// The strike that undoes the repair therefore both completes the ability and makes the
            /// generator an invalid target.
            /// </summary>
            protected override ICell<bool> Check_IsDone()
            {
                return UpdateGraph.Add(((Generator) Target).repaired.MapInGraph(UpdateGraph, repaired => !repaired));
            }

            /// <summary>
            /// Progress is the generator's own destroyProgress, which the explosion check above
            /// compares against 1.
            /// </summary>
            protected override ICell<float> Check_Progress()
            {
                return ((Generator) Target).destroyProgress;
            }
        }
    }
}
