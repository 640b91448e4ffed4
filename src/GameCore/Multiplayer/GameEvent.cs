using GameCore.Data;

namespace GameCore.Multiplayer
{
    /// <summary>
    /// A match event sent from the server with a state update: its type, the instance it concerns
    /// and its arguments (GameEventArgument fields, which subclasses write and read in Serialize and
    /// Deserialize).
    /// </summary>
    public abstract class GameEvent
    {
        public short instanceId;

        public abstract GameEventType GetEventType();

        public virtual GameEventInfo Serialize()
        {
            return new GameEventInfo { Type = (int) GetEventType(), InstanceId = instanceId };
        }

        public virtual void Deserialize(GameEventInfo info)
        {
            instanceId = (short) info.InstanceId;
        }

        public override string ToString()
        {
            return GetEventType() + ", instId: " + instanceId;
        }
    }
}
