/*
 * Picks a move target from the player's minimap notifications. It walks them in list order, takes
 * the first one whose time is still above zero, and returns a MapPoint spawned at its position. It
 * returns null when none qualifies.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Common
{
    public class AI_CheckNotification : AI_Move
    {
        public override string DebugName => "CheckNotif";
        protected override GameInstance GetTarget()
        {
            foreach (var notif in player.notifications)
            {
                if (!CheckNotification(notif)) continue;
                
                return MapPoint.Spawn(notif.position.value);
            }

            return null;
        }

        private bool CheckNotification(MinimapNotification notif)
        {
            return notif.time > 0;
        }
        
    }
}
