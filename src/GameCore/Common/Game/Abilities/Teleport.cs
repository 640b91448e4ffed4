using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The maniac carries a stunned survivor off to a cage: the survivor's teleportProgress fills, then the survivor is locked.
    /// </summary>
    // A stunned survivor is the target; the lift is announced ("Evil Lift"); the progress grows by the update's
    // time over duration; done once the survivor is locked (the level locks a survivor whose teleportProgress is full).
    public class Teleport : BaseProgressAbility
    {
        public Teleport(AbilityData data) : base(data)
        {
        }

        public override bool remoteWalking => true;
        public override bool repeatable => true;
        public override bool needsStatusObject => true;
        public override bool useTweenFillProgress => true;
        public override float range => 2f;
        public override float duration => 3f;

        public override ICell<bool> IsSilent => _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>());

        protected override List<GameInstance> CollectTargets()
        {
            return level.survivors.ConvertAll(val => (GameInstance) val);
        }

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new TeleportTargetStatus(this, target, parentGraph);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            carrier.specialActionStream.Send("Evil Lift");
        }

        /// <summary>
        /// One update of the lift, on the server or by a bot.
        /// </summary>
        protected override IEnumerator ProcessInner()
        {
            var player = (PlayerObject) CurrentTargetStatus.value.Target;
            player.teleportProgress.value += level.timer.deltaTime / duration;
            yield break;
        }

        public class TeleportTargetStatus : BaseAbilityTargetStatus
        {
            public TeleportTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                return UpdateGraph.Add(((PlayerObject) Target).state.MapInGraph(UpdateGraph, state => state == PlayerState.Stunned));
            }

            protected override ICell<bool> Check_IsDone()
            {
                return UpdateGraph.Add(((PlayerObject) Target).state.MapInGraph(UpdateGraph, state => state == PlayerState.Locked));
            }

            protected override ICell<float> Check_Progress()
            {
                return ((PlayerObject) Target).teleportProgress;
            }
        }
    }
}
