/*
 * Keeps a locked survivor trying to escape: it cancels any running ability, then uses a lockpick
 * each time a second passes with no ability active, and finishes once the player is no longer
 * locked.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Common.Game.AI;
using GameCore.Common.Game.Items;
using GameCore.Tools;

namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_IdleCage : AIBaseAction
    {
        public override bool IgnoreIdleCheck => true;
        public override bool finished => player.state.value != PlayerState.Locked;

        float _timer = 0f;

        public override bool Check()
        {
            return player.state.value == PlayerState.Locked;
        }

        protected override void PrepareInner()
        {
            base.PrepareInner();
            player.PlayerAbilities.TryCancelCurrentAbility(true);
            // The first lockpick attempt comes only after a full second of idle time.
            _timer = 1f;
        }

        public override void Process()
        {
            base.Process();
            if (player.PlayerAbilities.CurrentAbility.value == null)
            {
                // The countdown pauses while an ability runs.
                _timer -= player.level.timer.deltaTime;
                if (_timer <= 0f)
                {
                    UseItem<Lockpick>();
                    _timer = 1f;
                }
            }
        }
    }
}
