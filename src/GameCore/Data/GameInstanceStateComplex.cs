using System.Collections.Generic;
using GameCore.Tools;
using System;
using Google.Protobuf;
using UnityEngine;
using ZergRush;

namespace GameCore.Data
{
    /// <summary>
    /// Composite state. Each child writes under its own index inside a nested
    /// GameInstanceUpdateInfo. A global dirty flag drives full serialization, and per-actor flags
    /// drive CollectUpdate.
    /// </summary>
    public class GameInstanceStateComplex : IGameInstanceState, IDisposable
    {
        protected int index;
        [NonSerialized]
        protected List<IGameInstanceState> _states = new List<IGameInstanceState>();
        protected EmptyStream _dirtyStream = new EmptyStream();
        protected bool dirty;
        private EmptyStream _forceUpdate = new EmptyStream();
        private EmptyStream _clientHistoryUpdated = new EmptyStream();
        private EmptyStream _serverHistoryUpdated = new EmptyStream();
        protected bool _isServer;
        private List<DirtyPerActor> _dirtyPerActors = new List<DirtyPerActor>();

        public StateTargetTypes TargetType { get; set; }

        public StateUpdateFrequency UpdateFrequency { get; set; }

        public StateDeliveryDistances UpdateRange { get; set; }

        public IEmptyStream DirtyStream => _dirtyStream;
        public EmptyStream forceUpdate => _forceUpdate;
        public bool InThePast { get; private set; }
        public int Index => index;
        public bool UseHistory { get; set; }
        public bool UsedByInput { get; set; }
        public virtual GameInstanceStatePhase Phase { get; protected set; }
        public IEmptyStream ClientHistoryUpdated => _clientHistoryUpdated;


        public IEmptyStream ServerHistoryUpdated => _serverHistoryUpdated;

        public GameInstanceStateComplex(GameInstanceStatePhase phase = GameInstanceStatePhase.Normal)
        {
            Phase = phase;
            // PreInit is virtual and called from the constructor, so an override runs before the
            // derived constructor body. It runs before the fields are gathered.
            PreInit();
            // Children are ordered by phase and then by name. Sender and receiver must end up with
            // the same order for the indices to line up.
            _states = ReflectionUtil.GatherStateFieldsSortedByPhaseAndName(this);
            _states.ForEach(state => state.DirtyStream.Listen(OnDirty));
        }

        protected virtual void PreInit()
        {
        }

        protected void AddState(IGameInstanceState state)
        {
            // The added state takes the next index after the existing children.
            state.SetIndex(_states.Count);
            state.DirtyStream.Listen(OnDirty);
            _states.Add(state);
        }

        /// <summary>
        /// An actor seen for the first time is registered as dirty, so its first collection always
        /// sends data.
        /// </summary>
        bool GetDirty(int actorNr)
        {
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
            {
                if (_dirtyPerActors[i].ActorNr == actorNr)
                {
                    return _dirtyPerActors[i].Dirty;
                }
            }
            _dirtyPerActors.Add(new DirtyPerActor() { ActorNr = actorNr, Dirty = true });
            return true;
        }

        void SetDirty(int actorNr, bool dirty)
        {
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
            {
                if (_dirtyPerActors[i].ActorNr == actorNr)
                {
                    _dirtyPerActors[i] = new DirtyPerActor() { ActorNr = actorNr, Dirty = dirty };
                    return;
                }
            }
            _dirtyPerActors.Add(new DirtyPerActor() { ActorNr = actorNr, Dirty = dirty });
        }

        void SetAllDirty()
        {
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
            {
                var actorNr = _dirtyPerActors[i].ActorNr;
                _dirtyPerActors[i] = new DirtyPerActor() { ActorNr = actorNr, Dirty = true};
            }
        }

        public void CollectUpdate(ref GameInstanceUpdateInfo info, bool local, bool force, StateUpdateFrequency frequencyMask, StateDeliveryDistances range, long updateIndex, int actorNr, Action<string> log)
        {
            if (force) SetDirty(actorNr, true);
            // Skipped unless the mask covers every UpdateFrequency bit, OnlyLocal goes only to the
            // owner, AllInRange is covered by the range, and this actor is still dirty.
            if (!((frequencyMask & UpdateFrequency) == UpdateFrequency && (TargetType != StateTargetTypes.OnlyLocal || local) && (TargetType != StateTargetTypes.AllInRange || (range & UpdateRange) == UpdateRange)) || !GetDirty(actorNr)) return;
            GameInstanceUpdateInfo myInfo = null;
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                IGameInstanceState state = _states[i];
                state.CollectUpdate(ref myInfo, local, force, frequencyMask, range, updateIndex, actorNr, log);
            }

            if (myInfo != null)
            {
                if (info == null) info = new GameInstanceUpdateInfo();
                // Each index sets one bit in an int mask. C# takes shift counts mod 32, so indices
                // must stay below 32 to keep the bits distinct.
                info.Mask |= 1 << index;
                info.Data.Add(index, myInfo.ToByteString());
            }
            // Cleared even when nothing was collected. The actor is not revisited until a child
            // changes or a force arrives.
            SetDirty(actorNr, false);
        }

        /// <summary>
        /// Any change in a child marks every known actor dirty and passes the change up to the
        /// parent.
        /// </summary>
        void OnDirty()
        {
            dirty = true;
            SetAllDirty();
            _dirtyStream.Send();
        }

        public void SetIndex(int index)
        {
            this.index = index;
        }

        public void TrimClientHistory(uint timestamp)
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].TrimClientHistory(timestamp);
            }
        }

        public void TrimServerHistory(uint timestamp)
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].TrimServerHistory(timestamp);
            }
        }

        public void FallBackToTimestamp(uint timeStamp)
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].FallBackToTimestamp(timeStamp);
            }
        }

        public void ReturnToPresent()
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].ReturnToPresent();
            }
        }

        protected byte[] Serialize(bool force)
        {
            GameInstanceUpdateInfo info = new GameInstanceUpdateInfo();
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].AddDataToInfo(info, force);
            }
            return info.ToByteArray();
        }

        protected void Deserialize(byte[] data)
        {
            var info = GameInstanceUpdateInfo.Parser.ParseFrom(data);
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                // A positive time stops nested composites from raising forceUpdate.
                _states[i].GetDataFromInfo(info, 1);
            }
        }

        protected void Deserialize(ByteString data)
        {
            Deserialize(data.ToByteArray());
        }

        public void AddDataToInfo(GameInstanceCreateInfo info)
        {
            info.Data.Add(index, ByteString.CopyFrom(Serialize(true)));
            // The create info always carries full data and resets the global dirty flag.
            dirty = false;
        }

        public void GetDataFromInfo(GameInstanceCreateInfo info)
        {
            if (info.Data.ContainsKey(index))
            {
                Deserialize(info.Data[index]);
            }
        }

        public void AddDataToInfo(GameInstanceUpdateInfo info, bool force)
        {
            if (!dirty && !force) return;
            info.Mask |= 1 << index;
            info.Data.Add(index, ByteString.CopyFrom(Serialize(force)));
            dirty = false;
        }

        public void GetDataFromInfo(GameInstanceUpdateInfo info, float time)
        {
            if ((info.Mask & 1 << index) == 0)
                return;
            if (info.Data.ContainsKey(index))
            {
                Deserialize(info.Data[index]);
                // Only a time of zero or less raises forceUpdate after applying data.
                if (time > 0) return;
                forceUpdate.Send();
            }
        }

        /// <summary>
        /// A composite keeps no history value of its own. History lives in each child.
        /// </summary>
        public object GetServerHistoryValue(uint timestamp)
        {
            return null;
        }

        public object GetClientHistoryValue(uint timestamp)
        {
            return null;
        }

        public void SaveInClientHistory(uint timestamp)
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].SaveInClientHistory(timestamp);
            }
            // Raised only after every child has saved, so listeners see a complete snapshot.
            _clientHistoryUpdated.Send();
        }

        public void SaveInServerHistory(uint timestamp)
        {
            for (int i = 0, l = _states.Count; i < l; i++)
            {
                _states[i].SaveInServerHistory(timestamp);
            }
            _serverHistoryUpdated.Send();
        }

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            _dirtyStream.DisposeSafe(ref _dirtyStream);
            _forceUpdate.DisposeSafe(ref _forceUpdate);
            _clientHistoryUpdated.DisposeSafe(ref _clientHistoryUpdated);
            _serverHistoryUpdated.DisposeSafe(ref _serverHistoryUpdated);

            // Children are disposed together with the composite.
            _states.ClearAndDisposeSafe(ref _states);
        }

        /// <summary>
        /// A struct, so list entries are replaced whole rather than changed in place.
        /// </summary>
        private struct DirtyPerActor
        {
            public int ActorNr;
            public bool Dirty;
        }
    }
}
