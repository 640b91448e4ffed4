/*
 * Carries one byte-sized emotion value with a game event; Serialize appends it after the base
 * fields and Deserialize restores it after the base fields, so both keep the same order.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    public class EmotionEvent : GameEvent
    {
        public GameEventArgument<byte> emotion = new GameEventArgument<byte>(1);

        public override GameEventType GetEventType()
        {
            return GameEventType.Emotion;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            emotion.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            emotion.GetDataFromInfo(info);
        }
    }
}
