/*
 * Chases the nearest survivor that qualifies. It uses a 0.7 repath interval and steers toward a
 * point just ahead of the target's motion instead of toward its current position.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_FollowNearestSurvivor : AI_Move
    {
        public override string DebugName => "GoNearSurv";
        public override bool finished => base.finished;
        private float _repathTime = 0.7f;

        public override void Init(PlayerAI player)
        {
            base.Init(player);
            // This copies the instance field into the inherited repathTime after base.Init, which
            // keeps the base from overwriting the value.
            repathTime = _repathTime;
        }

        protected override void FindPath()
        {
            if (currentTarget == null) return;
            var player = (PlayerObject)currentTarget;
            // GetAheadPoint(0.25f) is taken from the target's movement, so the maniac leads a
            // running survivor rather than trailing it.
            controller.Player.PlayerMovement.Input(player.PlayerMovement.GetAheadPoint(0.25f));
        }

        protected override GameInstance GetTarget()
        {
            return GetNearestSurvivorTarget();
        }

        /// <summary>
        /// Inside this method, the local player is the target, not the AI's own player. A survivor
        /// with InvisibilityEffect, or one for whom IsBetweenSomeGateAndExit is true, is rejected
        /// before the base check runs. Only the Normal and Wounded states pass.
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
