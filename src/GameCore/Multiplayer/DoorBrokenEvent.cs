/*
 * Carries a single short direction value with a door-broken game event, writing it after the base
 * event data on Serialize and reading it back the same way on Deserialize.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    public class DoorBrokenEvent : GameEvent
    {
        public GameEventArgument<short> direction = new GameEventArgument<short>(1);

        public override GameEventType GetEventType()
        {
            return GameEventType.DoorBroken;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            direction.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            direction.GetDataFromInfo(info);
        }
    }
}
