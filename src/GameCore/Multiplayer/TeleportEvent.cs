/*
 * Carries one short cage id with a teleport game event; Serialize writes it after the base event
 * data and Deserialize reads it back after the base data.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    public class TeleportEvent : GameEvent
    {
        public GameEventArgument<short> cageId = new GameEventArgument<short>(1);

        public override GameEventType GetEventType()
        {
            return GameEventType.Teleport;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            cageId.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            cageId.GetDataFromInfo(info);
        }
    }
}
