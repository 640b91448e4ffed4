/*
 * Walks the maniac straight to a random qualifying survivor. It repaths with an interval of zero
 * and counts as finished once movement stops.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_GoToSurvivor : AI_Move
    {
        public override string DebugName => "GotoSurv";
        public override bool finished => !isMoving;

        public override void Init(PlayerAI player)
        {
            base.Init(player);
            repathTime = 0f;
        }

        /// <summary>
        /// With a target, this sends the target's current position as movement input, with no path
        /// or lead. Without one, it stops movement with the AIAgentDestroyedAction reason.
        /// </summary>
        protected override void FindPath()
        {
            if (currentTarget != null)
            {
                controller.Player.PlayerMovement.Input(currentTarget.GetPosition());
            }
            else
            {
                player.PlayerMovement.StopMovement(StopReason.AIAgentDestroyedAction);
            }
        }

        protected override GameInstance GetTarget()
        {
            return GetRandomSurvivorTarget();
        }

        /// <summary>
        /// Here player is the candidate survivor. It is rejected when invisible or when
        /// IsBetweenSomeGateAndExit is true, and otherwise it must pass the base check and be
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
