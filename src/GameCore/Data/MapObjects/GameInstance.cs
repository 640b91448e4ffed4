namespace GameCore.Data.MapObjects
{
    using System;
    using System.Collections.Generic;

    using GameCore.Common.Game;
    using GameCore.Common.Game.Abilities;
    using GameCore.Tools;

    using ZergRush;

    using UniRx;

    /// <summary>
    /// Base of every synced object. The constructor gathers state fields sorted by phase and name.
    /// Create, Serialize, CollectUpdate and their readers all walk that list by index, so the same
    /// type yields the same order on every side.
    /// </summary>
    [Serializable]
    public abstract class GameInstance : IDisposable
    {
        [NonSerialized]
        public Level level; // Информация о том, к какому уровню привязан игровой объект

        [NonSerialized]
        private List<int> _lockedAnchors = new List<int>();

        public string uniqueId;

        public SpawnData spawnPoint;

        private bool _rectInited = false;

        private Rectangle _rect;

        public Rectangle Rect
        {
            get
            {
                // Built once, on the first read. Without a spawnPoint or rect it stays the default
                // and is not rebuilt if one is assigned later. rectRaw holds four x,z corners,
                // with z negated as Door does with its extents.
                if (this._rectInited)
                    return this._rect;

                this._rectInited = true;
                if (this.spawnPoint == null || !this.spawnPoint.hasRect)
                    return this._rect;

                this._rect = new Rectangle(
                            new Point(
                                this.spawnPoint.rectRaw[0],
                                -this.spawnPoint.rectRaw[1]),
                            new Point(
                                this.spawnPoint.rectRaw[2],
                                -this.spawnPoint.rectRaw[3]),
                            new Point(
                                this.spawnPoint.rectRaw[4],
                                -this.spawnPoint.rectRaw[5]),
                            new Point(
                                this.spawnPoint.rectRaw[6],
                                -this.spawnPoint.rectRaw[7]));

                return this._rect;
            }
        }

        [NonSerialized]
        public short instanceId; // Идентификатор игрового объекта, прописывается в момент загрузки уровня

        [NonSerialized]
        public bool isLocal; //чтоб разграничивать есть ли у инстанса клиентский код для однопользмовартского режима

        public virtual bool isServer
        {
            get
            {
                // False while no level is assigned.
                return this.level != null && level.isServer;
            }
        }

        public bool isRemote
        {
            get
            {
                return !isLocal && !isServer;
            }
        }

        public bool IsOfflineLocal
        {
            get
            {
                return isServer && isLocal;
            }
        }

        private Action<string> _log;

        [NonSerializedAttribute]
        List<IGameInstanceState> _states = new List<IGameInstanceState>();

        public bool InThePast { get; protected set; }

        [NonSerializedAttribute]
        public ConnectionCollector tails = new ConnectionCollector();

        private AbilityActorsCollection _actorsCollection = new AbilityActorsCollection();

        protected virtual void PreInit()
        {

        }

        public GameInstance()
        {
            // PreInit runs before the state list is gathered and before any derived constructor
            // body. level is still null at that point.
            this.PreInit();
            _states = ReflectionUtil.GatherStateFieldsSortedByPhaseAndName(this);
        }

        public void Init()
        {
            // Requires level to be set. The tick subscription lives in tails, so Destroy or
            // Dispose stops Update.
            this.level.timer.tickStream.Listen(this.Update, Priority.Low).AddTo(this.tails);
        }

        //срабатывает когда состояние успешно создано
        public virtual void Prepare()
        {
        }

        public AbilityActors GetAbilityActors(CharacterPropertyEnum property)
        {
            var result = this._actorsCollection.GetAbilityActors(property);
            // The group is created on first request and AddActor finds the same one, so subclasses
            // may cache it lazily.
            if (result == null) result = this._actorsCollection.AddAbilityActors(new AbilityActors(property));
            return result;
        }

        public void AddActor(PlayerObject player, CharacterPropertyEnum property)
        {
            var actorGroup = this._actorsCollection.GetAbilityActors(property);
            if (actorGroup == null) actorGroup = this._actorsCollection.AddAbilityActors(new AbilityActors(property));
            actorGroup.AddActor(player);
            this.OnActorAdded(player, property);
        }

        public void RemoveActor(PlayerObject player, CharacterPropertyEnum property)
        {
            var actorGroup = this._actorsCollection?.GetAbilityActors(property);
            // When no group exists yet (or the instance is disposed), nothing happens and OnActorRemoved is not called.
            if (actorGroup != null)
            {
                actorGroup.RemoveActor(player);
                this.OnActorRemoved(player, property);
            }
        }

        protected virtual void OnActorAdded(PlayerObject player, CharacterPropertyEnum property)
        {

        }

        protected virtual void OnActorRemoved(PlayerObject player, CharacterPropertyEnum property)
        {

        }

        private Action<string> log
        {
            get
            {
                // Cached so CollectUpdate does not allocate a new delegate for every state on
                // every call. The string overload of Log is the one picked.
                return _log ?? (_log = Log);
            }
        }

        /// <summary>
        /// One lock shared by all subclasses, including their static cost caches.
        /// </summary>
        protected static readonly object sync = new object();

        /// <summary>
        /// Позиция в игровом мире
        /// </summary>
        public abstract ICell<Point> Position
        {
            get;
        }

        public void CollectUpdate(ref UpdateStateMessage msg, PlayerObject target, StateUpdateFrequency frequencyMask, StateDeliveryDistances range, bool local, bool force, long updateIndex)
        {
            IGameInstanceState delta;
            // States create instanceInfo only when they have something to send. If none does,
            // nothing is added and msg stays as passed, possibly null. msg is allocated by the
            // first object that contributes.
            GameInstanceUpdateInfo instanceInfo = null;

            int actorNr = target.playerData.actorNr;

            for (int is_i = 0, is_len = this._states.Count; is_i < is_len; is_i++)
            {
                delta = this._states[is_i];
                delta.CollectUpdate(ref instanceInfo, local, force, frequencyMask, range, updateIndex, actorNr, this.log);
            }

            if (instanceInfo == null)
                return;

            instanceInfo.InstanceId = this.instanceId;

            if (msg == null)
                msg = new UpdateStateMessage();

            msg.UpdatedObjects.Add(instanceInfo);
        }

        public void Log(object data)
        {
            Log(data + "");
        }

        public void Log(string data)
        {
            level.GameHost.Log(data);
        }

        public virtual bool IsPlayer
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsMapObject
        {
            get
            {
                return false;
            }
        }

        public virtual GameInstanceType GetInstanceType()
        {
            return GameInstanceType.Default;
        }

        public virtual int GetInstanceSubType()
        {
            return 0;
        }

        public virtual int GetInstanceCount()
        {
            return 0;
        }

        public virtual GameInstanceState<Point> PositionState
        {
            get
            {
                return null;
            }
        }

        public virtual Point GetPosition()
        {
            return this.spawnPoint.position;
        }

        public List<Point> _anchors;

        public List<Point> anchors
        {
            get
            {
                if (_anchors != null && _anchors.Count > 0)
                    return _anchors;

                // anchorsRaw is a flat x,z list, so [1,2,3,4] gives (1,2) and (3,4). An empty
                // cached list is rebuilt on each read. With no raw data, the cached value is
                // returned, possibly null.
                if (this.spawnPoint.anchorsRaw.Count == 0)
                    return _anchors;

                this._anchors = new List<Point>(this.spawnPoint.anchorsRaw.Count / 2);
                for (var ai = 0; ai < this.spawnPoint.anchorsRaw.Count; ai += 2)
                {
                    this._anchors.Add(new Point(this.spawnPoint.anchorsRaw[ai], this.spawnPoint.anchorsRaw[ai + 1]));
                }

                return _anchors;
            }
        }

        public virtual Point GetAnchor(PlayerObject player)
        {
            if (anchors == null || anchors.Count == 0)
                return GetPosition();

            var index = Point.Empty;
            var distance = float.PositiveInfinity;

            for (var ai = 0; ai < anchors.Count; ai++)
            {
                var anchor = anchors[ai];
                var dist = player.position.value.Distance(anchor);

                if (dist < distance)
                {
                    distance = dist;
                    index = anchor;
                }
            }

            // Reached when every distance is infinite or NaN, in which case the first anchor is
            // used.
            if (distance < float.PositiveInfinity)
            {
                return index;
            }
            return this.anchors[0];
        }

        public bool IsPositionNearAnyAnchor(Point point, float precision = 0.05f)
        {
            // Without anchors, the object position itself is the only point that can match.
            if (anchors == null || anchors.Count == 0)
                return point.Distance(GetPosition()) <= precision;

            for (var ai = 0; ai < anchors.Count; ai++)
            {
                if (anchors[ai].Distance(point) <= precision)
                    return true;
            }

            return false;
        }
        
        public virtual float GetState()
        {
            return 0f;
        }

        public float Distance(GameInstance target)
        {
            return Distance(target.GetPosition());
        }

        public float Distance(Point target)
        {
            return GetPosition().Distance(target);
        }

        public float Direction(GameInstance target)
        {
            return Direction(target.GetPosition());
        }

        public float Direction(Point target)
        {
            return GetPosition().Direction(target);
        }

        public GameInstanceCreateInfo Create()
        {
            GameInstanceCreateInfo result = new GameInstanceCreateInfo();
            result.InstanceId = this.instanceId;
            // protobuf3 string fields reject null, so a missing id travels as "".
            result.UniqueId = uniqueId ?? "";
            result.InstanceType = this.GetInstanceType();
            result.InstanceSubType = this.GetInstanceSubType();
            result.InstanceCount = this.GetInstanceCount();

            for (int is_i = 0, is_len = this._states.Count; is_i < is_len; is_i++)
            {
                this._states[is_i].AddDataToInfo(result);
            }

            return result;
        }

        public void Create(GameInstanceCreateInfo info)
        {
            instanceId = (short)info.InstanceId;
            uniqueId = info.UniqueId ?? "";
            
            for (int is_i = 0, is_len = this._states.Count; is_i < is_len; is_i++)
            {
                this._states[is_i].GetDataFromInfo(info);
            }
        }

        public GameInstanceUpdateInfo Serialize()
        {
            this.BeforeSerialize();

            var stateInfo = new GameInstanceUpdateInfo();
            stateInfo.InstanceId = this.instanceId;

            for (int is_i = 0, is_len = this._states.Count; is_i < is_len; is_i++)
            {
                this._states[is_i].AddDataToInfo(stateInfo, false);
            }

            return stateInfo;
        }

        public virtual void BeforeSerialize()
        {

        }

        public void Deserialize(GameInstanceUpdateInfo info, float time)
        {
            this.instanceId = (short)info.InstanceId;
            // A zero mask carries no state data, so only the id is taken.
            if (info.Mask == 0)
                return;
            
            for (int is_i = 0, is_len = this._states.Count; is_i < is_len; is_i++)
            {
                this._states[is_i].GetDataFromInfo(info, time);
            }
        }

        public virtual void Update(float delta)
        {
            if (this.Disposed) return;
        }

        public virtual void Destroy()
        {
            // Releases only the subscriptions. States stay alive until Dispose.
            if (this.tails != null)
            {
                this.tails.Dispose();
                this.tails = null;
            }
        }

        public void ForceUpdateCurrentState()
        {
            for (int i = 0, len = this._states.Count; i < len; i++)
            {
                this._states[i].forceUpdate.Send();
            }
        }

        public void TrimClientHistory(uint timestamp)
        {
            if (Config.IsOfflineSimulation) return;
            
        }

        void SetNeedUpdateStates(bool update)
        {

        }

        public void FallBackToTimeStamp(uint timeStamp)
        {
            // InThePast stays true until ReturnToPresent. Each state rewinds to the timestamp and
            // later restores itself.
            this.InThePast = true;
            this.SetNeedUpdateStates(false);
            for (int is_i = 0, lsLen = this._states.Count; is_i < lsLen; is_i++)
            {
                this._states[is_i].FallBackToTimestamp(timeStamp);
            }
        }

        public void ReturnToPresent()
        {
            for (int is_i = 0, lsLen = this._states.Count; is_i < lsLen; is_i++)
            {
                this._states[is_i].ReturnToPresent();
            }
            this.SetNeedUpdateStates(true);
            this.InThePast = false;
        }

        public virtual void TrimServerHistory(uint timeStamp)
        {
            // Offline play keeps no server history to trim.
            if (Config.IsOfflineSimulation) return;

            for (int is_i = 0, lsLen = this._states.Count; is_i < lsLen; is_i++)
            {
                this._states[is_i].TrimServerHistory(timeStamp);
            }
        }

        public override string ToString()
        {
            // For example, "Door-12".
            return this.GetType().Name + "-" + this.instanceId;
        }

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (this.Disposed) return;
            
            // Set first so that repeated calls return at the guard. Subclass overrides check it
            // before releasing their own fields and call this method last.
            this.Disposed = true;

            if (this.tails != null)
            {
                this.tails.Dispose();
                this.tails = null;
            }

            this._actorsCollection.DisposeSafe(ref this._actorsCollection);

            foreach (var state in this._states)
                state.Dispose();
            // The state list is nulled, so nothing that walks it may run after Dispose.
            this._states.Clear();
            this._states = null;

            // Update overrides check Disposed before touching level, which is null from here on.
            this.level = null;
            this.spawnPoint = null;
            this.uniqueId = null;

            StaticCell<GameInstance>.Remove(this);
        }
    }
}
