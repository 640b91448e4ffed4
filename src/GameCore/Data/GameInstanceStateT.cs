/*
 * Holds one synced value of a game instance and decides when, and to whom, it is sent. Setting
 * value marks the state dirty for each actor. The network side then calls CollectUpdate once per
 * actor, or AddDataToInfo for a single broadcast, writing the serialized value under the bit and
 * key given by SetIndex, so SetIndex must come first. The receiver applies the bytes with
 * GetDataFromInfo. Timestamped histories allow looking back, and FallBackToTimestamp with
 * ReturnToPresent temporarily shows a past server value.
 */
using System;
using System.Collections.Generic;
using GameCore.Tools.Serialization;
using Google.Protobuf;

namespace GameCore.Data
{
    /// <summary>
    /// A synced value of a game instance: a cell whose changes are sent to the players. A change
    /// marks the state dirty for every known actor (unless the precision function says the change
    /// from the last sent value is too small); CollectUpdate writes it once per dirty actor under
    /// the state's index, and the receiver applies it with GetDataFromInfo. The byte form comes
    /// from ByteSerializer by T, or from the Serializer and Deserializer a subclass sets. Client and
    /// server histories keep the value by timestamp.
    /// </summary>
    public class GameInstanceState<T> : Cell<T>, IGameInstanceState
    {
        protected Func<object, byte[]> Serializer;
        protected ByteSerializer.DeserializeMethod Deserializer;

        /// <summary>
        /// index is both the key in info.Data and the bit in info.Mask. 1 &lt;&lt; index is an int
        /// shift, so C# uses only the low five bits of index: 33 would set the same bit as 1.
        /// </summary>
        private int index;
        /// <summary>
        /// dirty serves only the broadcast AddDataToInfo path; CollectUpdate uses the per-actor
        /// flags in _dirtyPerActors instead.
        /// </summary>
        private bool dirty;
        private readonly Func<T, T, bool> _precisionFunc;
        /// <summary>
        /// The precision function compares against the last value sent, not the previous value, so
        /// many small changes can add up to one that is sent.
        /// </summary>
        private T _lastSent;
        private T _present;
        private bool _inThePast;
        private List<DirtyPerActor> _dirtyPerActors = new List<DirtyPerActor>();
        private SortedList<uint, T> _clientHistory = new SortedList<uint, T>();
        private SortedList<uint, T> _serverHistory = new SortedList<uint, T>();

        private EmptyStream _dirtyStream = new EmptyStream();
        private EmptyStream _forceUpdate = new EmptyStream();
        private EmptyStream _clientHistoryUpdated = new EmptyStream();
        private EmptyStream _serverHistoryUpdated = new EmptyStream();

        public StateTargetTypes TargetType { get; set; }
        public StateUpdateFrequency UpdateFrequency { get; set; }
        public StateDeliveryDistances UpdateRange { get; set; }
        public bool UseHistory { get; set; }
        public bool UsedByInput { get; set; }
        public GameInstanceStatePhase Phase { get; private set; }

        public IEmptyStream DirtyStream => _dirtyStream;
        public EmptyStream forceUpdate => _forceUpdate;
        public IEmptyStream ClientHistoryUpdated => _clientHistoryUpdated;
        public IEmptyStream ServerHistoryUpdated => _serverHistoryUpdated;

        public GameInstanceState(GameInstanceStatePhase phase = GameInstanceStatePhase.Normal)
        {
            Phase = phase;
            Serializer = ByteSerializer.GetSerializer<T>();
            Deserializer = ByteSerializer.GetDeserializer<T>();
        }

        public GameInstanceState(T value, GameInstanceStatePhase phase = GameInstanceStatePhase.Normal) : this(phase)
        {
            Value = value;
            _lastSent = value;
        }

        /// <summary>
        /// precisionFunc(last sent value, current value) tells whether a change is worth sending.
        /// </summary>
        public GameInstanceState(Func<T, T, bool> precisionFunc, bool useHistory = false, GameInstanceStatePhase phase = GameInstanceStatePhase.Normal) : this(phase)
        {
            _precisionFunc = precisionFunc;
            UseHistory = useHistory;
        }

        public override T value
        {
            get { return base.value; }
            set
            {
                if (EqualityChecker.AreEqual(Value, value)) return;
                base.value = value;
                // Example with precision function (a, b) => |a - b| > 0.1 and a last sent value of
                // 1.0: setting 1.05 changes the value but marks nothing. Setting 1.15 afterwards
                // marks every known actor dirty.
                if (_precisionFunc != null && !_precisionFunc(_lastSent, Value)) return;
                dirty = true;
                SetAllDirty();
                _dirtyStream?.Send();
            }
        }

        public void SetIndex(int index)
        {
            this.index = index;
        }

        protected virtual byte[] Serialize()
        {
            return Serializer(Value);
        }

        protected virtual T Deserialize(byte[] data)
        {
            int newOffset;
            // The whole array holds one value read from offset 0, so the end offset is not needed.
            return (T) Deserializer(data, out newOffset, 0);
        }

        public void CollectUpdate(ref GameInstanceUpdateInfo info, bool local, bool force, StateUpdateFrequency frequencyMask, StateDeliveryDistances range, long updateIndex, int actorNr, Action<string> log)
        {
            // force marks the actor dirty before the filter, so even a forced update goes out only
            // if the filter passes. The filter needs every UpdateFrequency bit in frequencyMask, a
            // local target for OnlyLocal states, and every UpdateRange bit in range for AllInRange
            // states. When it fails, GetDirty is never reached and the actor is not yet recorded.
            if (force) SetDirty(actorNr, true);
            // The same filter as GameInstanceStateComplex.CollectUpdate.
            if (!((frequencyMask & UpdateFrequency) == UpdateFrequency && (TargetType != StateTargetTypes.OnlyLocal || local) && (TargetType != StateTargetTypes.AllInRange || (range & UpdateRange) == UpdateRange)) || !GetDirty(actorNr)) return;
            // info is created only when something is written, so a caller passing null gets null
            // back if nothing needed sending.
            if (info == null) info = new GameInstanceUpdateInfo();
            info.Mask |= 1 << index;
            info.Data[index] = ByteString.CopyFrom(Serialize());
            _lastSent = Value;
            SetDirty(actorNr, false);
        }

        /// <summary>
        /// The creation path always writes, sets no mask bit and clears only the broadcast flag;
        /// per-actor flags stay as they are.
        /// </summary>
        public void AddDataToInfo(GameInstanceCreateInfo info)
        {
            info.Data[index] = ByteString.CopyFrom(Serialize());
            _lastSent = Value;
            dirty = false;
        }

        public void GetDataFromInfo(GameInstanceCreateInfo info)
        {
            ByteString data;
            // A missing key leaves the value unchanged. A present one goes through the value
            // setter, so a differing value marks the state dirty just like a local change.
            if (info.Data.TryGetValue(index, out data))
                value = Deserialize(data.ToByteArray());
        }

        public void AddDataToInfo(GameInstanceUpdateInfo info, bool force)
        {
            if (!dirty && !force) return;
            info.Mask |= 1 << index;
            info.Data[index] = ByteString.CopyFrom(Serialize());
            _lastSent = Value;
            dirty = false;
        }

        public void GetDataFromInfo(GameInstanceUpdateInfo info, float time)
        {
            // Both the mask bit and the data entry must be present; otherwise the value is left as
            // it is.
            if ((info.Mask & 1 << index) == 0) return;
            ByteString data;
            if (!info.Data.TryGetValue(index, out data)) return;
            value = Deserialize(data.ToByteArray());
            // As in GameInstanceStateComplex: only a time of zero or less raises forceUpdate.
            if (time > 0) return;
            forceUpdate.Send();
        }

        /// <summary>
        /// The value saved at the latest timestamp not after the given one; the current value when
        /// the history holds none.
        /// </summary>
        public object GetServerHistoryValue(uint timestamp)
        {
            return GetHistoryValue(_serverHistory, timestamp);
        }

        public object GetClientHistoryValue(uint timestamp)
        {
            return GetHistoryValue(_clientHistory, timestamp);
        }

        private T GetHistoryValue(SortedList<uint, T> history, uint timestamp)
        {
            // While in the past, the fallback is the saved present rather than the value shown
            // now. Example with keys 10, 20, 30: timestamp 25 returns the value saved at 20, 30
            // returns the one at 30, and 5 returns the fallback.
            var result = _inThePast ? _present : Value;
            var keys = history.Keys;
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                if (keys[i] > timestamp) continue;
                return history.Values[i];
            }
            return result;
        }

        public void SaveInClientHistory(uint timestamp)
        {
            // Saving twice at one timestamp replaces the earlier value.
            _clientHistory[timestamp] = Value;
            _clientHistoryUpdated.Send();
        }

        public void SaveInServerHistory(uint timestamp)
        {
            _serverHistory[timestamp] = Value;
            _serverHistoryUpdated.Send();
        }

        public void TrimClientHistory(uint timestamp)
        {
            Trim(_clientHistory, timestamp);
        }

        public void TrimServerHistory(uint timestamp)
        {
            Trim(_serverHistory, timestamp);
        }

        /// <summary>
        /// Drops the entries before the timestamp, keeping the last one before it (the value at the
        /// timestamp).
        /// </summary>
        private static void Trim(SortedList<uint, T> history, uint timestamp)
        {
            // Example with keys 10, 20, 30 and timestamp 25: 10 is dropped because 20 ≤ 25, then
            // the loop stops at 30, keeping 20 to answer lookups at 25.
            while (history.Count > 1 && history.Keys[1] <= timestamp)
                history.RemoveAt(0);
        }

        /// <summary>
        /// Shows the server history's value at the timestamp, without notifying, until
        /// ReturnToPresent.
        /// </summary>
        public void FallBackToTimestamp(uint timeStamp)
        {
            // The present is saved only on the first fallback, so several fallbacks in a row still
            // return to the real present.
            if (!_inThePast) _present = Value;
            Value = GetHistoryValue(_serverHistory, timeStamp);
            _inThePast = true;
        }

        public void ReturnToPresent()
        {
            if (!_inThePast) return;
            // _present is cleared after use so it holds no stale copy.
            Value = _present;
            _present = default(T);
            _inThePast = false;
        }

        bool GetDirty(int actorNr)
        {
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
            {
                if (_dirtyPerActors[i].ActorNr == actorNr)
                    return _dirtyPerActors[i].Dirty;
            }
            // An actor seen for the first time counts as dirty, so its first CollectUpdate sends
            // the current value even if nothing changed.
            _dirtyPerActors.Add(new DirtyPerActor { ActorNr = actorNr, Dirty = true });
            return true;
        }

        void SetDirty(int actorNr, bool dirty)
        {
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
            {
                if (_dirtyPerActors[i].ActorNr == actorNr)
                {
                    // DirtyPerActor is a struct and a List indexer returns a copy, so the entry is
                    // replaced whole instead of edited in place.
                    _dirtyPerActors[i] = new DirtyPerActor { ActorNr = actorNr, Dirty = dirty };
                    return;
                }
            }
            _dirtyPerActors.Add(new DirtyPerActor { ActorNr = actorNr, Dirty = dirty });
        }

        void SetAllDirty()
        {
            // Returns once Dispose has cleared the list. Otherwise only known actors are marked;
            // unknown ones count as dirty when first seen anyway.
            if (_dirtyPerActors == null) return;
            for (int i = 0, l = _dirtyPerActors.Count; i < l; i++)
                _dirtyPerActors[i] = new DirtyPerActor { ActorNr = _dirtyPerActors[i].ActorNr, Dirty = true };
        }

        public override void Dispose()
        {
            // A second call returns here and does nothing.
            if (Disposed) return;
            _dirtyStream.DisposeSafe(ref _dirtyStream);
            _forceUpdate.DisposeSafe(ref _forceUpdate);
            _clientHistoryUpdated.DisposeSafe(ref _clientHistoryUpdated);
            _serverHistoryUpdated.DisposeSafe(ref _serverHistoryUpdated);
            _clientHistory = null;
            _serverHistory = null;
            _dirtyPerActors = null;
            base.Dispose();
        }

        private struct DirtyPerActor
        {
            public int ActorNr;
            public bool Dirty;
        }
    }
}
