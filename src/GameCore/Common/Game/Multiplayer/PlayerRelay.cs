using System;
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using Google.Protobuf;

namespace GameCore.Common.Game.Multiplayer
{
    /// <summary>
    /// The local player's link to the match server: it gathers the player's inputs (move, abilities,
    /// inspect, emotions) and hands them to the sender; it keeps the round trip time and whether
    /// the connection is bad (a round trip over BadConnectionRTT milliseconds). Each send carries
    /// the player's own position and rotation under the next tick id, then the inputs queued since
    /// the last send, in order.
    /// </summary>
    public class PlayerRelay : IDisposable
    {
        public const byte MoveInputCode = 102;
        public const byte UseAbilityInputCode = 103;
        public const byte CancelAbilityInputCode = 104;
        public const byte InspectPlayerInputCode = 106;
        public const byte EmotionInputCode = 108;

        public const uint BadConnectionRTT = 400;

        public readonly Cell<uint> RTT = new Cell<uint>();

        private PlayerObject _player;
        private ICell<bool> _badConnection;
        private uint _tickId;
        private List<KeyValuePair<byte, IMessage>> _pending = new List<KeyValuePair<byte, IMessage>>();
        private ConnectionCollector _connections = new ConnectionCollector();

        public PlayerRelay(PlayerObject player)
        {
            _player = player;
        }

        public ICell<bool> badConnection
        {
            get { return _badConnection ?? (_badConnection = RTT.Map(rtt => rtt > BadConnectionRTT)); }
        }

        /// <summary>
        /// Queues the player's ability starts and cancels as inputs.
        /// </summary>
        public void Start()
        {
            var abilities = _player.PlayerAbilities;
            if (abilities == null) return;
            _connections.Add(abilities.AbilityTriggered.Listen((ability, target, source) =>
                Add(UseAbilityInputCode, new UseAbilityInput { AbilityId = ability.ability.id, TargetId = InstanceId(target), SourceId = InstanceId(source) })));
            _connections.Add(abilities.AbilityCanceled.Listen((ability, target) =>
                Add(CancelAbilityInputCode, new CancelAbilityInput { AbilityId = ability == null ? 0 : ability.ability.id, TargetId = InstanceId(target) })));
        }

        public void AddInspectPlayerInput(PlayerObject target)
        {
            Add(InspectPlayerInputCode, new InspectPlayerInput { TargetId = InstanceId(target) });
        }

        public void AddEmotionInput(int emotion)
        {
            Add(EmotionInputCode, new EmotionInput { Emotion = emotion });
        }

        /// <summary>
        /// Hands the pending inputs to the sender: (event code, message, target, reliable).
        /// </summary>
        public void SendInput(Action<byte, IMessage, int, bool> send)
        {
            if (_player == null || _player.Disposed) return;

            var movement = _player.PlayerMovement;
            var position = movement != null ? movement.localPosition.value : _player.position.value;
            var rotation = movement != null ? movement.localRotation.value : _player.rotation.value;
            var move = new MoveInput { TickId = ++_tickId, Direction = rotation, Ping = (int)RTT.value };
            move.X = position.x;
            move.Y = position.y;
            send(MoveInputCode, move, 0, false);

            var pending = _pending.ToArray();
            _pending.Clear();
            foreach (var input in pending)
                send(input.Key, input.Value, 0, true);
        }

        /// <summary>
        /// After a reconnect: the inputs not sent are dropped and the tick ids start again (the
        /// server forgot the last one it handled).
        /// </summary>
        public void Reset()
        {
            _pending.Clear();
            _tickId = 0;
        }

        private void Add(byte code, IMessage message)
        {
            if (_pending == null) return;
            _pending.Add(new KeyValuePair<byte, IMessage>(code, message));
        }

        private static int InstanceId(GameInstance instance)
        {
            return instance == null ? 0 : instance.instanceId;
        }

        public void Dispose()
        {
            _connections.DisposeSafe(ref _connections);
            _pending = null;
            _player = null;
            RTT.Dispose();
        }
    }
}
