/*
 * Chooses the move target via FirstMatch over the level's survivors: a wounded survivor other than
 * the controller's own player, with no target at all while a forced level escape is set.
 */
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;

namespace GameCore.Common.Game.AI.Actions.Common
{
    public class AI_MovePlayer : AI_Move
    {
        protected override GameInstance GetTarget()
        {
            return player.level.survivors.FirstMatch(CheckTarget);
        }

        protected override bool CheckTarget(GameInstance target)
        {
            if (controller.EscapeLevelForce) return false;
            if (target == controller.Player) return false;
            var playerTarget = (PlayerObject)target;
            if (playerTarget == null) return false;
            if (playerTarget.state.value != PlayerState.Wounded) return false;
            // Reads the acting player's ability, not the target's, so a self-heal ability rejects
            // every candidate.
            if (player.PlayerAbilities.CurrentAbility.value is Abilities.HealSelf) return false;
            return true;
        }
    }
}
