/*
 * Chases a randomly chosen qualifying survivor rather than the nearest one. It uses the same 0.7
 * repath interval and the same ahead-of-target steering as the other follow actions.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_FollowRandomSurvivor : AI_Move
    {
        public override string DebugName => "GoRandSurv";
        public override bool finished => base.finished;
        private float _repathTime = 0.7f;

        public override void Init(PlayerAI player)
        {
            base.Init(player);
            repathTime = _repathTime;
        }

        /// <summary>
        /// This does nothing without a target. Otherwise it feeds the point 0.25 ahead on the
        /// survivor's movement straight to the maniac's movement input.
        /// </summary>
        protected override void FindPath()
        {
            if (currentTarget == null) return;
            var player = (PlayerObject)currentTarget;
            controller.Player.PlayerMovement.Input(player.PlayerMovement.GetAheadPoint(0.25f));
        }

        protected override GameInstance GetTarget()
        {
            return GetRandomSurvivorTarget();
        }

        /// <summary>
        /// The local player is the candidate survivor, not the AI. The candidate fails on
        /// invisibility or IsBetweenSomeGateAndExit, and it must pass the base check and be Normal
        /// or Wounded.
        /// </summary>
        protected override bool CheckTarget(GameInstance target)
        {
            if (target == null) return false;
            var player = (PlayerObject)target;
            
            if (player.PlayerEffects.HasEffect<InvisibilityEffect>()) return false;
            if (player.IsBetweenSomeGateAndExit()) return false;

            return base.CheckTarget(target) && player.CheckState(PlayerState.Normal, PlayerState.Wounded);
        }
    }
}
