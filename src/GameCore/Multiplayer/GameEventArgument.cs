using GameCore.Tools.Serialization;
using Google.Protobuf;

namespace GameCore.Multiplayer
{
    /// <summary>
    /// One argument of a match event, written under its own index into the event's data.
    /// </summary>
    public class GameEventArgument<T>
    {
        private readonly int _index;

        public T value;

        public GameEventArgument(int index)
        {
            _index = index;
        }

        public void AddDataToInfo(GameEventInfo info)
        {
            info.Data[_index] = ByteString.CopyFrom(ByteSerializer.GetSerializer<T>()(value));
        }

        /// <summary>
        /// Leaves the value as it is when the info does not hold this argument.
        /// </summary>
        public void GetDataFromInfo(GameEventInfo info)
        {
            ByteString data;
            if (!info.Data.TryGetValue(_index, out data)) return;
            int newOffset;
            value = (T) ByteSerializer.GetDeserializer<T>()(data.ToByteArray(), out newOffset, 0);
        }
    }
}
