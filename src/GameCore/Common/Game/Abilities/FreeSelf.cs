using System.Collections;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// A caged survivor's attempt to free itself (freeSelfProgress of its cage).
    /// </summary>
    // Used only while Locked, on the carrier's own cage; done once the cage lets it go. The attempt fills the
    // cage's freeSelfProgress with the carrier's free property over its cost; when full, the attempt succeeds or fails
    // by luck (freeSelfResultStream): a success opens the cage, a failure ends the attempt.
    public class FreeSelf : Free
    {
        public FreeSelf(AbilityData data) : base(data)
        {
        }

        public override bool remoteWalking => false;
        public override bool useAnchorPoint => false;
        public override bool needsStatusObject => false;
        public override bool needsSelfStatusObject => false;
        public override float range => 0.5f;

        protected override void SetAllowedStates()
        {
            carrierAllowedStates.Add(PlayerState.Locked);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new FreeSelfTargetStatus(this, target, parentGraph);
        }

        /// <summary>
        /// The caged survivor is no freer of its cage: the cage's own freeProgress is left to the
        /// others.
        /// </summary>
        protected override void OnTriggered(GameInstance target)
        {
        }

        protected override void OnStopped(GameInstance target)
        {
            ((Cage) target).freeSelfProgress.value = 0f;
        }

        /// <summary>
        /// One update of the attempt, on the server or by a bot.
        /// </summary>
        protected override IEnumerator ProcessInner()
        {
            var cage = (Cage) CurrentTargetStatus.value.Target;
            cage.freeSelfProgress.value += level.timer.deltaTime * PropertyPower / PropertyCost;
            if (cage.freeSelfProgress.value < 1f) yield break;

            var success = level.random.RollFiftyFifty();
            carrier.freeSelfResultStream.Send(success);
            if (success)
                cage.freeProgress.value = 1f;
            else
                Cancel();
        }

        public class FreeSelfTargetStatus : FreeTargetStatus
        {
            public FreeSelfTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                var cage = (Cage) Target;
                var carrier = Ability.carrier;
                return UpdateGraph.Add(cage.LockedPlayer.Merge(cage.freeProgress, cage.LockedPlayerBusy,
                    (player, progress, busy) => player == carrier && progress < 1f && !busy));
            }

            protected override ICell<float> Check_Progress()
            {
                return ((Cage) Target).freeSelfProgress;
            }
        }
    }
}
