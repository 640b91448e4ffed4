/*
 * Uses the Teleport ability on a stunned survivor the maniac can see. The action lasts only as
 * long as that survivor stays Stunned.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Tools;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Maniac
{
    public class AI_TeleportSurvivor : AI_AbilityPath<Teleport>
    {
        public override string DebugName => "PortSurv";

        /// <summary>
        /// This ends when the target is missing, is not a PlayerObject, or has left the Stunned
        /// state.
        /// </summary>
        public override bool finished
        {
            get
            {
                var player = currentTarget as PlayerObject;
                if (player == null) return true;
                if (player.state.value != PlayerState.Stunned) return true;

                return false;
            }
        }

        /// <summary>
        /// FirstMatch runs over the level's survivors with CheckTarget as its predicate.
        /// </summary>
        protected override GameInstance GetTarget()
        {
            return player.level.survivors.FirstMatch(CheckTarget);
        }

        protected override bool CheckTarget(GameInstance target)
        {
            var player = (PlayerObject)target;
            return target != null && IsSeen(target) && player.CheckState(PlayerState.Stunned);
        }
    }
}
