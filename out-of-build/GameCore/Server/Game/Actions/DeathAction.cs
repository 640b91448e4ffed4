/*
 * Advances death progress for a Locked player on each step, reports the new value through
 * ActionManager, and sets the player Dead once progress reaches 1; players in any other state are
 * skipped.
 */
using UnityEngine;

using GameCore;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Server.Game.Actions
{
    public static class DeathAction
    {
        public static void Step( PlayerObject player, float deltaTime )
        {
            if( player.state.state.value != PlayerState.Locked )
            {
                return;
            }

            // Progress runs from 0 to 1 over deathTime seconds, scaled by the death.duration
            // modifier. Example: deathTime 60 with modifier 0.5 takes 30 seconds.
            player.deathProgress.value += deltaTime / ( GameLogic.levelData.deathTime * player.GetModifier( "death.duration", 1 ) );

            ActionManager.Do(player, ActionManager.PlayerAction.Death, player.deathProgress.value);

            // Progress is not clamped, so the value reported above can pass 1 on the final step.
            if( player.deathProgress.value >= 1 )
            {
                ActionManager.Do(player, ActionManager.PlayerAction.SetState, PlayerState.Dead);
            }
        }
    }
}
