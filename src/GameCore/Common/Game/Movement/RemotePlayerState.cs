using GameCore.Data;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// A player's movement as its client reported it (a MoveInput): where it was, facing where, at
    /// what speed, on which of its ticks and with what round trip time.
    /// </summary>
    public struct RemotePlayerState
    {
        public Point Position;
        public short Direction;
        public float Speed;
        public uint TickId;
        public uint RTT;
    }
}
