/*
 * Carries a scream event with a short type and a short x, y pair. Serialize appends type, x and y
 * after the base event data, and Deserialize reads them back in that same order, so any new
 * argument must be added to both methods in step.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    public class ScreamEvent : GameEvent
    {
        public GameEventArgument<short> type = new GameEventArgument<short>(1);
        public GameEventArgument<short> x = new GameEventArgument<short>(2);
        public GameEventArgument<short> y = new GameEventArgument<short>(3);

        public override GameEventType GetEventType()
        {
            return GameEventType.Scream;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            type.AddDataToInfo(info);
            x.AddDataToInfo(info);
            y.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            type.GetDataFromInfo(info);
            x.GetDataFromInfo(info);
            y.GetDataFromInfo(info);
        }
    }
}
