/*
 * Signals a failed ability start with no arguments of its own; Serialize only returns base data
 * and Deserialize is inherited unchanged.
 */
using GameCore.Multiplayer;
using ZergRush.Alive;

namespace GameCore.Multiplayer
{
    public class StartAbilityFailedEvent : GameEvent
    {
        public override GameEventType GetEventType()
        {
            return GameEventType.AbilityStartFailed;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            return info;
        }
    }
}
