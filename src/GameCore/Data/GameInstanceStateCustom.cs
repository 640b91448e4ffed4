using Google.Protobuf;
using GameCore.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf.Collections;
using System.Collections;
using ZergRush;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;
using GameCore.Tools.Serialization;

namespace GameCore.Data
{
    /// <summary>
    /// Typed state whose game value is converted to TPacket before byte serialization and back
    /// after deserialization. The byte serializer is looked up by TPacket, not by TGame.
    /// </summary>
    public class GameInstanceStateCustom<TGame, TPacket> : GameInstanceState<TGame>
    {
        private Func<TGame, TPacket> _gameToPacketConverter;
        private Func<TPacket, TGame> _packetToGameConverter;

        public GameInstanceStateCustom(Func<TGame, TPacket> gameToPacketConverter, Func<TPacket, TGame> packetToGameConverter, GameInstanceStatePhase phase) : base(phase)
        {
            _gameToPacketConverter = gameToPacketConverter;
            _packetToGameConverter = packetToGameConverter;
            // The serializer pair is fetched once per instance, so ByteSerializer must support
            // TPacket when the state is constructed.
            Serializer = ByteSerializer.GetSerializer<TPacket>();
            Deserializer = ByteSerializer.GetDeserializer<TPacket>();
        }

        public GameInstanceStateCustom(Func<TGame, TPacket> gameToPacketConverter, Func<TPacket, TGame> packetToGameConverter) : this(gameToPacketConverter, packetToGameConverter, GameInstanceStatePhase.Normal)
        { }

        /// <summary>
        /// Starts from the given default value. The chained constructor has already set the
        /// converters and the serializers.
        /// </summary>
        public GameInstanceStateCustom(TGame defaul, Func<TGame, TPacket> gameToPacketConverter, Func<TPacket, TGame> packetToGameConverter) : this(gameToPacketConverter, packetToGameConverter)
        {
            value = defaul;
        }

        protected override byte[] Serialize()
        {
            return Serializer(_gameToPacketConverter(value));
        }

        protected override TGame Deserialize(byte[] data)
        {
            int bytesread;
            // The whole buffer is read as one packet starting at offset 0. The byte count it
            // reports is ignored.
            return _packetToGameConverter((TPacket)Deserializer(data, out bytesread, 0));
        }

        public override void Dispose()
        {
            // Repeated Dispose calls return early, so the base dispose runs only once.
            if (Disposed) return;
            _gameToPacketConverter = null;
            _packetToGameConverter = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Read-only cell that shows a state's value from the past. The lookup time is the timer minus
    /// pastFunction(average RTT, send rate). It is recomputed whenever RTT, send rate or the
    /// matching history changes.
    /// </summary>
    public class HistoryCell<T> : Cell<T>
    {
        public override T value
        {
            get { return Value; }
        }

        private Func<T> _current;

        private ConnectionCollector _connections = new ConnectionCollector();
        protected bool _getDirty = true;
        
        public HistoryCell(ICell<uint> averageRTTCell, ICell<uint> sendRateCell, Func<uint, uint, uint> pastFunction, GameInstanceState<T> state, GameTimer timer, bool server)
        {
            // In offline simulation there is no round trip to compensate for, so the cell follows
            // the live state directly.
            if (Config.IsOfflineSimulation)
            {
                SetInputCell(state);
            }
            else
            {
                if (server)
                {
                    // Example: with the timer at 10000 ms and pastFunction returning 150, this
                    // reads the server history at 9850 ms.
                    _current = () => (T)state.GetServerHistoryValue(timer.timeInMiliseconds - pastFunction(averageRTTCell.value, sendRateCell.value));
                }
                else
                {
                    _current = () => (T)state.GetClientHistoryValue(timer.timeInMiliseconds - pastFunction(averageRTTCell.value, sendRateCell.value));
                }

                // The subscriptions are collected so that Dispose can drop all of them at once.
                averageRTTCell.OnChanged(OnGetDirty).AddTo(_connections);
                sendRateCell.OnChanged(OnGetDirty).AddTo(_connections);

                if (server)
                {
                    state.ServerHistoryUpdated.Listen(OnGetDirty).AddTo(_connections);
                }
                else
                {
                    state.ClientHistoryUpdated.Listen(OnGetDirty).AddTo(_connections);
                }

                // Computed once up front so the cell has a value before the first change arrives.
                Value = _current();
            }
        }

        void OnGetDirty()
        {
            Value = _current();
            // Subscribers are notified only when the update stream exists.
            if (null != update)update.Send(Value);
        }

        public override void Dispose()
        {
            if (Disposed) return;
            _current = null;
            _connections.Dispose();
            _connections = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Builds at most one UpdateStateMessage per human player per call, from every game instance
    /// plus that player's queued events.
    /// </summary>
    public class UpdateStatesContext
    {
        public long UpdateId = 0;
        /// <summary>
        /// Distances below 15 are small range and below 30 are medium range. Anything at or beyond
        /// MediumRange counts as big range.
        /// </summary>
        public float MinRange = 15;
        public float MediumRange = 30;
        public float BigRange = 60;
        public Stream<UpdateStateMessage, int> SendUpdateStream = new Stream<UpdateStateMessage, int>();
        private IList<PlayerObject> _players;
        private IList<GameInstance> _instances;
        private Dictionary<PlayerObject, List<GameEventInfo>> _eventsPerPlayer = new Dictionary<PlayerObject, List<GameEventInfo>>();

        public UpdateStatesContext(IList<PlayerObject> players, IList<GameInstance> instances)
        {
            _players = players;
            _instances = instances;
            // Only the players given here get an event queue. Queuing an event for any other
            // player throws KeyNotFoundException.
            for (int i = 0, l = players.Count; i < l; i++)
            {
                _eventsPerPlayer.Add(players[i], new List<GameEventInfo>());
            }
        }

        public void AddEventToPlayer(GameEventInfo e, PlayerObject player)
        {
            _eventsPerPlayer[player].Add(e);
        }

        public void AddEventToAll(GameEventInfo e)
        {
            for (int i = 0, l = _players.Count; i < l; i++)
            {
                _eventsPerPlayer[_players[i]].Add(e);
            }
        }
        
        public void SendUpdates(StateUpdateFrequency frequencyMask)
        {
            // Incremented once per call and shared by every player in that round. It is narrowed
            // to uint when written into the message.
            UpdateId++;

            for (int i = 0, l = _players.Count; i < l; i++)
            {
                var player = _players[i];
                UpdateStateMessage msg = null;

                // Bots are never sent state.
                if (player.playerData.isBot) continue;

                for (int j = 0, m = _instances.Count; j < m; j++)
                {
                    CollectUpdateForPlayer(ref msg, player, _instances[j], frequencyMask, UpdateId, false);
                }

                var events = _eventsPerPlayer[player];
                if (events.Count > 0)
                {
                    // The message is created lazily. A player with no changed state and no events
                    // is sent nothing.
                    if (msg == null) msg = new UpdateStateMessage();
                    msg.Events.Add(events);
                    // The protobuf repeated field copies the elements, so the queue can be cleared
                    // straight away and each event is delivered once.
                    events.Clear();
                }

                if (msg != null)
                {
                    msg.Id = (uint)UpdateId;
                    SendUpdateStream.Send(msg, player.playerData.actorNr);
                }
            }
        }

        /// <summary>
        /// Sends to one player with force set, which bypasses the dirty flags. It reuses the
        /// current UpdateId without incrementing it and does not skip bots.
        /// </summary>
        public void SendForceUpdate(PlayerObject player, StateUpdateFrequency frequencyMask)
        {
            UpdateStateMessage msg = null;

            for (int i = 0, l = _instances.Count; i < l; i++)
            {
                CollectUpdateForPlayer(ref msg, player, _instances[i], frequencyMask, UpdateId, true);
            }

            var events = _eventsPerPlayer[player];
            if (events.Count > 0)
            {
                if (msg == null) msg = new UpdateStateMessage();
                msg.Events.Add(events);
                events.Clear();
            }

            if (msg != null)
            {
                msg.Id = (uint)UpdateId;
                SendUpdateStream.Send(msg, player.playerData.actorNr);
            }
        }

        void CollectUpdateForPlayer(ref UpdateStateMessage msg, PlayerObject player, GameInstance gameInstance, StateUpdateFrequency frequencyMask, long updateIndex, bool force = false)
        {
            PlayerObject inspectedPlayer = player.inspectingPlayer.value;
            float rawDistance = 0;
            // While a player inspects someone else, distance is measured from the inspected
            // player, so the range follows what the viewer is watching.
            if (inspectedPlayer != null && !ReferenceEquals(inspectedPlayer, player))
            {
                rawDistance = inspectedPlayer.Position.value.Distance(gameInstance.Position.value);
            }
            else
            {
                rawDistance = player.Position.value.Distance(gameInstance.Position.value);
            }
            var range = GetRangeMask(rawDistance);
            // True only when the instance is the player's own object. It gates OnlyLocal states.
            var local = ReferenceEquals(player, gameInstance);
            // Runs once per player for each instance, before that player's collection.
            gameInstance.BeforeSerialize();
            gameInstance.CollectUpdate(ref msg, player, frequencyMask, range, local, force, updateIndex);
        }

        StateDeliveryDistances GetRangeMask(float distance)
        {
            if (distance < MinRange)
                return StateDeliveryDistances.SmallRange;
            if (distance < MediumRange)
                return StateDeliveryDistances.MediumRange;
            return StateDeliveryDistances.BigRange;
        }
    }
    
    /// <summary>
    /// Marks a state field with its delivery target and frequency. The single-argument constructor
    /// keeps the defaults All and HighFrequency.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class StateTargetAttribute : Attribute
    {
        public readonly StateTargetTypes TargetType = StateTargetTypes.All;
        public readonly StateUpdateFrequency Frequency = StateUpdateFrequency.HighFrequency;
        public StateDeliveryDistances Range { get; set; }
        public bool UseHistory { get; set; }
        public bool UsedByInput { get; set; }
        public StateTargetAttribute(StateTargetTypes targetType, StateUpdateFrequency frequency)
        {
            TargetType = targetType;
            Frequency = frequency;
        }

        public StateTargetAttribute(StateTargetTypes targetType)
        {
            TargetType = targetType;
        }
    }
}
