using System.Collections.Generic;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Frees a survivor locked in a cage: the cage's freeProgress fills with the free property of the players at it.
    /// </summary>
    // The target holds a locked teammate, never the carrier itself, nor one who heals itself in the cage; done once
    // the cage lets its survivor go (freeProgress 1); the freer turns visible. The progress itself is the cage's
    // (Cage.Free, from the free property and cost).
    public class Free : BaseProgressAbility
    {
        public Free(AbilityData data) : base(data)
        {
        }

        public override bool remoteWalking => true;
        public override bool useAnchorPoint => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool needsSelfStatusObject => true;
        public override bool canBeCanceledFromJoystick => true;
        public override bool useTweenFillProgress => true;
        public override float range => 2f;
        public override PlayerActivity activity => PlayerActivity.Free;

        protected override CharacterPropertyEnum Property => CharacterPropertyEnum.free;

        protected override List<GameInstance> CollectTargets()
        {
            return level.cages.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new FreeTargetStatus(this, target, parentGraph);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if (isServer) carrier.PlayerEffects.CancelEffect<InvisibilityEffect>();
        }

        public class FreeTargetStatus : BaseAbilityTargetStatus
        {
            public FreeTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                var cage = (Cage) Target;
                var carrier = Ability.carrier;
                return UpdateGraph.Add(cage.LockedPlayer.Merge(cage.freeProgress, cage.LockedPlayerBusy,
                    (player, progress, busy) => player != null && player != carrier && progress < 1f && !busy));
            }

            protected override ICell<bool> Check_IsDone()
            {
                return UpdateGraph.Add(((Cage) Target).freeProgress.MapInGraph(UpdateGraph, progress => progress >= 1f));
            }

            protected override ICell<float> Check_Progress()
            {
                return ((Cage) Target).freeProgress;
            }
        }
    }
}
