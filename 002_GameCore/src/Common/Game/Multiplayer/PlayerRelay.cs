using System;
using GameCore.Data;
using Google.Protobuf;

namespace GameCore.Common.Game.Multiplayer
{
    /// <summary>
    /// The local player's link to the match server: it gathers the player's inputs (move, abilities,
    /// inspect, emotions) and hands them to the sender; it keeps the round trip time and whether
    /// the connection is bad.
    /// </summary>
    public class PlayerRelay : IDisposable
    {
        public readonly Cell<uint> RTT = new Cell<uint>();

        public PlayerRelay(PlayerObject player)
        {
            throw new NotImplementedException();
        }

        public ICell<bool> badConnection
        {
            get { throw new NotImplementedException(); }
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void AddInspectPlayerInput(PlayerObject target)
        {
            throw new NotImplementedException();
        }

        public void AddEmotionInput(int emotion)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hands the pending inputs to the sender: (event code, message, target, reliable).
        /// </summary>
        public void SendInput(Action<byte, IMessage, int, bool> send)
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
