/*
 * Does the same chase as the nearest-survivor follower, but only while the level's power is on. It
 * leads the target by GetAheadPoint(0.25f) and repaths every 0.7.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_FollowNearestSurvivorPowerOn : AI_Move
    {
        public override string DebugName => "GoNearSurvPon";
        public override bool finished => base.finished;
        private float _repathTime = 0.7f;

        public override void Init(PlayerAI player)
        {
            base.Init(player);
            repathTime = _repathTime;
        }

        protected override void FindPath()
        {
            if (currentTarget == null) return;
            var player = (PlayerObject)currentTarget;
            controller.Player.PlayerMovement.Input(player.PlayerMovement.GetAheadPoint(0.25f));
        }

        /// <summary>
        /// With power off, this returns null, so no survivor is chosen. Once power is on, target
        /// selection is the same as the plain nearest-survivor action.
        /// </summary>
        protected override GameInstance GetTarget()
        {
            if (!player.level.powerOn.value) return null;
            return GetNearestSurvivorTarget();
        }

        /// <summary>
        /// The local player shadows the AI's own player field here. Invisible survivors are
        /// rejected, as are those for whom IsBetweenSomeGateAndExit is true, and the target must be
        /// Normal or Wounded.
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
