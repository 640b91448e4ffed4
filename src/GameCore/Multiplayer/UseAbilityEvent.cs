using GameCore.Data;

namespace GameCore.Multiplayer
{
    /// <summary>
    /// A player started an ability on a target (with the item source it used, if any). reconnect
    /// is 1 in the copy sent to a player who rejoins while using it.
    /// </summary>
    public class UseAbilityEvent : GameEvent
    {
        public GameEventArgument<short> abilityId = new GameEventArgument<short>(1);
        public GameEventArgument<short> targetId = new GameEventArgument<short>(2);
        public GameEventArgument<short> sourceId = new GameEventArgument<short>(3);
        public GameEventArgument<byte> reconnect = new GameEventArgument<byte>(4);

        public override GameEventType GetEventType()
        {
            return GameEventType.UseAbility;
        }

        public override GameEventInfo Serialize()
        {
            var info = base.Serialize();
            abilityId.AddDataToInfo(info);
            targetId.AddDataToInfo(info);
            sourceId.AddDataToInfo(info);
            reconnect.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            abilityId.GetDataFromInfo(info);
            targetId.GetDataFromInfo(info);
            sourceId.GetDataFromInfo(info);
            reconnect.GetDataFromInfo(info);
        }
    }
}
