/*
 * Carries one boolean notify flag with an explosion game event, added to the info after the base
 * event data and read back from it after the base data on Deserialize.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    public class ExplodeEvent : GameEvent
    {
        public GameEventArgument<bool> notify = new GameEventArgument<bool>(1);

        public override GameEventType GetEventType()
        {
            return GameEventType.Explosion;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            notify.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            notify.GetDataFromInfo(info);
        }
    }
}
