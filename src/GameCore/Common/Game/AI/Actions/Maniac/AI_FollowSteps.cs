/*
 * Tracks a survivor by the steps recorded on the AI player. Each Process call re-picks the target
 * from the newest usable step, and the action repaths every 0.3.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_FollowSteps : AI_Move
    {
        public override void Init(PlayerAI player)
        {
            base.Init(player);
            repathTime = 0.3f;
        }

        public override void Process()
        {
            // The target is refreshed before the base logic runs. Because CheckStep accepts only
            // the current target's steps, the action stays locked on one survivor. If none of that
            // survivor's steps qualify, the target becomes null, and the next pass accepts any
            // survivor's step.
            currentTarget = GetTarget();
            base.Process();
        }

        /// <summary>
        /// This scans from the last index down, so the most recent step wins. step is reset to null
        /// after each failed check, which means an empty list or no match returns null.
        /// </summary>
        protected override GameInstance GetTarget()
        {
            Step step = null;
            for (var i = this.player.steps.Count - 1; i >= 0; i--)
            {
                step = this.player.steps[i];
                if (CheckStep(step))
                {
                    break;
                }
                step = null;
            }
            
            return step?.player;
        }

        /// <summary>
        /// A step qualifies only when all of these hold: it belongs to the current target or there
        /// is no target, its time is above zero, IsSeen accepts it, and its player is Normal or
        /// Wounded.
        /// </summary>
        private bool CheckStep(Step step)
        {
            return ((currentTarget == null) || (currentTarget == step.player))
                   && (step.time > 0) 
                   && IsSeen(step) 
                   && CheckTarget(step.player);
        }

        protected override bool CheckTarget(GameInstance target)
        {
            var player = (PlayerObject)target;
            return target != null && player.CheckState(PlayerState.Normal, PlayerState.Wounded);
        }
    }
}
