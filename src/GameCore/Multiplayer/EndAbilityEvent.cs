/*
 * Carries the end of one ability use between players. Serialize adds the three arguments to the
 * base event's GameEventInfo, and Deserialize reads them back in the same order after the base
 * data.
 */
using GameCore.Data;

namespace GameCore.Multiplayer
{
    /// <summary>
    /// A player's ability on a target ended: done, or cancelled (isDone false).
    /// </summary>
    public class EndAbilityEvent : GameEvent
    {
        public GameEventArgument<short> abilityId = new GameEventArgument<short>(1);
        public GameEventArgument<short> targetId = new GameEventArgument<short>(2);
        public GameEventArgument<bool> isDone = new GameEventArgument<bool>(3);

        public override GameEventType GetEventType()
        {
            return GameEventType.EndAbility;
        }

        public override GameEventInfo Serialize()
        {
            // base.Serialize builds the info, and each argument then adds its own data to it.
            var info = base.Serialize();
            abilityId.AddDataToInfo(info);
            targetId.AddDataToInfo(info);
            isDone.AddDataToInfo(info);
            return info;
        }

        public override void Deserialize(GameEventInfo info)
        {
            base.Deserialize(info);
            abilityId.GetDataFromInfo(info);
            targetId.GetDataFromInfo(info);
            isDone.GetDataFromInfo(info);
        }
    }
}
