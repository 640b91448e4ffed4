/*
 * Switches a player's activity to Idle, and sends the SetActivity action only when the player is
 * not already Idle.
 */
using GameCore;
using GameCore.Common;
using GameCore.Data;

namespace GameCore.Server.Game.Actions
{
    public static class IdleAction
    {
        public static void Process(PlayerObject player)
        {
            if(player.state.activity.value != PlayerActivity.Idle)
            {
                ActionManager.Do(player, ActionManager.PlayerAction.SetActivity, PlayerActivity.Idle);
            }
        }
    }
}
