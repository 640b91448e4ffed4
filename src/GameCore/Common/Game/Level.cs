using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Items;
using GameCore.Data.MapObjects;
using GameCore.Diagnostics.Profiler;
using GameCore.Multiplayer;
using GameCore.Pathfinding;
using GameCore.Server.Game;
using GameCore.Tools;
using GameSimulation.Utils;

namespace GameCore.Common.Game
{
    /// <summary>
    /// A match: its game instances (the players and the map objects, the level itself among them),
    /// its clock, scheduler and random, and what follows from them (survivors wounded, locked,
    /// escaped, power on, ...). The server's GameCore runs it; the client builds one from the
    /// server's StartGameMessage and applies its UpdateStateMessages.
    /// </summary>
    public class Level : GameInstance
    {
        /// <summary>
        /// The client's character controllers and A* seekers, by player instance id.
        /// </summary>
        public static Dictionary<short, object> PhysicsControllers = new Dictionary<short, object>();
        public static Dictionary<short, object> PathfindingControllers = new Dictionary<short, object>();

        public IGameHost GameHost;
        public GameSimulation.Utils.Logger Logger;
        public RoutineScheduler scheduler = new RoutineScheduler();
        public GameTimer timer = new GameTimer();
        public GameRandom random = new GameRandom();
        public AStarCarrier pathfinding;
        public bool BotsOn;
        public bool Disposing;

        public ProcessorInfo Profiler
        {
            get { return scheduler.Profiler; }
        }

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<int> ClientSendRateState = new GameInstanceState<int>();

        protected MapSize _mapSize;
        public List<SpawnData> spawnPoints = new List<SpawnData>();
        public SpawnData maniacSpawn;

        public List<GameInstance> instances = new List<GameInstance>();
        public List<PlayerObject> players = new List<PlayerObject>();
        public List<PlayerObject> survivors = new List<PlayerObject>();
        public List<PlayerObject> maniacs = new List<PlayerObject>();
        public PlayerObject maniac;
        public List<Door> doors = new List<Door>();
        public List<Gate> gates = new List<Gate>();
        public List<Exit> exits = new List<Exit>();
        public List<Generator> generators = new List<Generator>();
        public List<Cage> cages = new List<Cage>();
        public List<DropObject> drops = new List<DropObject>();

        public LevelAbilities LevelAbilities;
        public LevelVisibility LevelVisibility;

        public EmptyStream InterruptManiacStream = new EmptyStream();

        public override bool isServer
        {
            get { return false; }
        }

        private StaticCell<Point> _position;
        private short _nextInstanceId = 1;
        private readonly ConnectionCollector _survivorConnections = new ConnectionCollector();
        private readonly Cell<bool> _ready = new Cell<bool>();
        private readonly Cell<int> _generatorsLeft = new Cell<int>();
        private readonly Cell<bool> _powerOn = new Cell<bool>();
        private readonly Cell<int> _activeSurvivors = new Cell<int>();
        private readonly Cell<int> _woundedSurvivors = new Cell<int>();
        private readonly Cell<int> _lockedSurvivors = new Cell<int>();
        private readonly Cell<int> _escapedSurvivors = new Cell<int>();
        private readonly Cell<bool> _noAlive = new Cell<bool>();
        private readonly Cell<bool> _survivorsLoose = new Cell<bool>();

        /// <summary>
        /// The level stands at the centre of its map.
        /// </summary>
        public override ICell<Point> Position
        {
            get
            {
                return _position ?? (_position = new StaticCell<Point>(new Point((_mapSize.left + _mapSize.right) * 0.5f, -(_mapSize.top + _mapSize.bottom) * 0.5f)));
            }
        }

        /// <summary>
        /// True once the players and the map objects are initialised (InitAll).
        /// </summary>
        public ICell<bool> ReadyStream
        {
            get { return _ready; }
        }

        /// <summary>
        /// On once as many generators are repaired as there are survivors; it stays on.
        /// </summary>
        public ICell<bool> powerOn
        {
            get { return _powerOn; }
        }

        /// <summary>
        /// The generators still to repair before the power is on: the survivor count less the
        /// generators repaired (kept once the power is on).
        /// </summary>
        public ICell<int> generatorsLeft
        {
            get { return _generatorsLeft; }
        }

        /// <summary>
        /// Survivors alive, not locked and not escaped.
        /// </summary>
        public ICell<int> activeSurvivors
        {
            get { return _activeSurvivors; }
        }

        public ICell<int> woundedSurvivors
        {
            get { return _woundedSurvivors; }
        }

        public ICell<int> lockedSurvivors
        {
            get { return _lockedSurvivors; }
        }

        public ICell<int> escapedSurvivors
        {
            get { return _escapedSurvivors; }
        }

        /// <summary>
        /// No survivor is left in the level: each is dead or has escaped.
        /// </summary>
        public ICell<bool> noAlive
        {
            get { return _noAlive; }
        }

        /// <summary>
        /// No survivor is free any more (none can free the locked ones): each is locked, dead or
        /// escaped.
        /// </summary>
        public ICell<bool> survivorsLoose
        {
            get { return _survivorsLoose; }
        }

        public void InitStates(int clientSendRate)
        {
            ClientSendRateState.value = clientSendRate;
        }

        public void InitDistancesAndVisibility(List<GameInstance> instances, bool isServer = false, IRaycaster raycaster = null)
        {
            if (raycaster != null)
                LevelVisibility.Raycaster = raycaster;
            LevelVisibility.DisposeSafe(ref LevelVisibility);
            LevelVisibility = new LevelVisibility();
        }

        /// <summary>
        /// Initialises what was added: the map objects' spawn points (by their unique id), the
        /// maniac's spawn (the maniac spawn point where it stands), the players' components that
        /// need the level's objects, the abilities' targets, each instance on the level's clock,
        /// then the players start.
        /// </summary>
        public void InitAll()
        {
            foreach (var instance in instances)
            {
                if (instance.spawnPoint == null && instance.IsMapObject)
                    instance.spawnPoint = spawnPoints.Find(sp => sp.instanceId == instance.uniqueId);
            }

            if (maniacSpawn == null && maniac != null)
                maniacSpawn = NearestSpawnPoint(SpawnType.Maniac, maniac.position.value);

            foreach (var player in players)
                player.InitDependingOnLevelObjects();

            LevelAbilities.DisposeSafe(ref LevelAbilities);
            LevelAbilities = new LevelAbilities(instances);

            foreach (var instance in instances.ToArray())
            {
                instance.Init();
                instance.Prepare();
            }

            foreach (var player in players)
                player.Start();

            Recount();
            _ready.value = true;
        }

        /// <summary>
        /// Adds a player or a map object to the level and to the lists of its kind. On the server
        /// it gets the next instance id; on a client it keeps the id the server gave it.
        /// </summary>
        public void AddInstance(GameInstance instance)
        {
            if (instance == null || instances.Contains(instance)) return;

            instance.level = this;
            if (instance.instanceId == 0)
                instance.instanceId = _nextInstanceId++;
            else if (instance.instanceId >= _nextInstanceId)
                _nextInstanceId = (short)(instance.instanceId + 1);
            instances.Add(instance);

            var player = instance as PlayerObject;
            if (player != null)
            {
                players.Add(player);
                if (player.playerData.role == Role.Maniac)
                {
                    maniacs.Add(player);
                    if (maniac == null) maniac = player;
                }
                else
                {
                    survivors.Add(player);
                    player.state.ListenUpdates(_ => Recount()).AddTo(_survivorConnections);
                }
                Recount();
                return;
            }

            if (instance is Door) doors.Add((Door)instance);
            else if (instance is Gate) gates.Add((Gate)instance);
            else if (instance is Exit) exits.Add((Exit)instance);
            else if (instance is Cage) cages.Add((Cage)instance);
            else if (instance is DropObject) drops.Add((DropObject)instance);
            else if (instance is Generator)
            {
                var generator = (Generator)instance;
                generators.Add(generator);
                generator.repaired.ListenUpdates(_ => Recount()).AddTo(_survivorConnections);
                Recount();
            }
        }

        private void Recount()
        {
            int active = 0, wounded = 0, locked = 0, escaped = 0, alive = 0;
            foreach (var survivor in survivors)
            {
                if (survivor.Disposed || survivor.state == null) continue;
                var state = survivor.state.value;
                if (state == PlayerState.Escaped) escaped++;
                else if (state != PlayerState.Dead) alive++;
                if (state == PlayerState.Wounded) wounded++;
                if (state == PlayerState.Locked) locked++;
                if (state != PlayerState.Escaped && state != PlayerState.Dead && state != PlayerState.Locked) active++;
            }

            _activeSurvivors.value = active;
            _woundedSurvivors.value = wounded;
            _lockedSurvivors.value = locked;
            _escapedSurvivors.value = escaped;
            _noAlive.value = survivors.Count > 0 && alive == 0;
            _survivorsLoose.value = survivors.Count > 0 && active == 0;

            if (_powerOn.value) return;
            var repaired = 0;
            foreach (var generator in generators)
            {
                if (!generator.Disposed && generator.repaired != null && generator.repaired.value) repaired++;
            }
            _generatorsLeft.value = Math.Max(0, survivors.Count - repaired);
            _powerOn.value = survivors.Count > 0 && _generatorsLeft.value == 0;
        }

        /// <summary>
        /// The instance with the id, or null (0 is no instance).
        /// </summary>
        public GameInstance GetTarget(int instanceId)
        {
            if (instanceId == 0) return null;
            for (int i = 0, count = instances.Count; i < count; i++)
            {
                if (instances[i].instanceId == instanceId) return instances[i];
            }
            return null;
        }

        /// <summary>
        /// A spawn point of the type that no one has taken yet, at random; null when none is left.
        /// </summary>
        public SpawnData GetRandomSpawnPoint(SpawnType type)
        {
            var free = spawnPoints.FindAll(sp => sp.type == type && !sp.ignore);
            if (free.Count == 0) return null;
            return free[random.GetRandomFromRange(free.Count)];
        }

        /// <summary>
        /// The spawn point of the type nearest to the point; null when the level has none.
        /// </summary>
        private SpawnData NearestSpawnPoint(SpawnType type, Point point)
        {
            SpawnData nearest = null;
            foreach (var spawn in spawnPoints)
            {
                if (spawn.type != type) continue;
                if (nearest == null || spawn.position.Distance(point) < nearest.position.Distance(point)) nearest = spawn;
            }
            return nearest;
        }

        /// <summary>
        /// A point of the map to walk to: a walkable node of the walk graph when the level has
        /// one, or else a point within the map bounds.
        /// </summary>
        public Point GetRandomPoint()
        {
            if (pathfinding != null && pathfinding.astar != null && pathfinding.astar.data.graphs.Length > 0)
            {
                var nodes = pathfinding.astar.data.graphs[0].nodes;
                var walkable = new List<global::Pathfinding.GridNode>();
                foreach (var node in nodes)
                {
                    if (node.Walkable) walkable.Add(node);
                }
                if (walkable.Count > 0)
                {
                    var position = walkable[random.GetRandomFromRange(walkable.Count)].position;
                    return new Point(position.x, -position.z);
                }
            }

            return new Point(random.GetRandomFromRange(_mapSize.left, _mapSize.right), -random.GetRandomFromRange(_mapSize.bottom, _mapSize.top));
        }

        /// <summary>
        /// Shows the alert to every player of the level who can see it (each gets its own copy,
        /// counted down on its own).
        /// </summary>
        public void SendNotification(MinimapNotification notification)
        {
            if (notification == null) return;
            foreach (var player in players)
            {
                if (player.Disposed) continue;
                player.SendNotification(new MinimapNotification
                {
                    minimapEvent = notification.minimapEvent,
                    distanceMode = notification.distanceMode,
                    position = notification.position,
                    tag = notification.tag,
                    info = notification.info,
                    delay = notification.delay
                });
            }
        }

        /// <summary>
        /// Every instance's create info (event 1).
        /// </summary>
        public StartGameMessage SerializeAll()
        {
            var message = new StartGameMessage();
            foreach (var instance in instances)
                message.Instances.Add(instance.Create());
            return message;
        }

        /// <summary>
        /// Builds the level from the server's create infos: each instance of its type with the
        /// server's id and states (the level itself is the instance of no type and no item).
        /// </summary>
        public void Deserialize(StartGameMessage message)
        {
            foreach (var info in message.Instances)
            {
                var instance = GetTarget(info.InstanceId) ?? CreateInstance(info);
                if (instance == null) continue;
                instance.level = this;
                instance.Create(info);
                AddInstance(instance);
            }
        }

        private GameInstance CreateInstance(GameInstanceCreateInfo info)
        {
            switch (info.InstanceType)
            {
                case GameInstanceType.Player:
                    return new PlayerObject();
                case GameInstanceType.Cage:
                    return new Cage();
                case GameInstanceType.Door:
                    return new Door();
                case GameInstanceType.Exit:
                    return new Exit();
                case GameInstanceType.Gate:
                    return new Gate();
                case GameInstanceType.Generator:
                    return new Generator();
                default:
                    if (info.InstanceSubType == 0) return this;
                    var drop = new DropObject();
                    drop.entity.value = ItemFactory.CreateItem(info.InstanceSubType);
                    drop.Item.DropObject = drop;
                    return drop;
            }
        }

        /// <summary>
        /// Applies the server's changed states to the instances, then the events that come with
        /// them that the level's instances show (emotions, explosions, broken doors, hit results,
        /// screams at the point sent in tenths of a unit, abilities started, ended or refused, a
        /// survivor locked in a cage).
        /// </summary>
        public void ApplyUpdate(UpdateStateMessage message)
        {
            var time = Math.Max(1f, timer.timeInMiliseconds);
            foreach (var info in message.UpdatedObjects)
            {
                var instance = GetTarget(info.InstanceId);
                if (instance == null || instance.Disposed) continue;
                instance.Deserialize(info, time);
            }

            foreach (var info in message.Events)
                ApplyEvent(info);
        }

        private void ApplyEvent(GameEventInfo info)
        {
            switch ((GameEventType)info.Type)
            {
                case GameEventType.Emotion:
                {
                    var evnt = new EmotionEvent();
                    evnt.Deserialize(info);
                    var player = GetTarget(evnt.instanceId) as PlayerObject;
                    if (player != null) player.ShowEmotion(evnt.emotion.value);
                    break;
                }
                case GameEventType.Explosion:
                {
                    var evnt = new ExplodeEvent();
                    evnt.Deserialize(info);
                    var generator = GetTarget(evnt.instanceId) as Generator;
                    if (generator != null) generator.Explode(evnt.notify.value);
                    break;
                }
                case GameEventType.DoorBroken:
                {
                    var evnt = new DoorBrokenEvent();
                    evnt.Deserialize(info);
                    var door = GetTarget(evnt.instanceId) as Door;
                    if (door != null) door.brokenStream.Send(evnt.direction.value);
                    break;
                }
                case GameEventType.HitResult:
                {
                    var evnt = new HitResultEvent();
                    evnt.Deserialize(info);
                    var carrier = GetTarget(evnt.instanceId) as PlayerObject;
                    var target = GetTarget(evnt.targetId.value) as PlayerObject;
                    if (carrier != null) carrier.successAttack.Send(evnt.HitResultType);
                    if (target != null) target.attackedStream.Send(evnt.HitResultType);
                    break;
                }
                case GameEventType.Scream:
                {
                    var evnt = new ScreamEvent();
                    evnt.Deserialize(info);
                    var player = GetTarget(evnt.instanceId) as PlayerObject;
                    if (player != null)
                        player.screamStream.Send(Scream.Create(player, (ScreamType)evnt.type.value, new Point(evnt.x.value / 10f, evnt.y.value / 10f)));
                    break;
                }
                case GameEventType.UseAbility:
                {
                    var evnt = new UseAbilityEvent();
                    evnt.Deserialize(info);
                    var ability = GetAbility(evnt.instanceId, evnt.abilityId.value);
                    // The player's own start comes back too: only one it was using when it rejoined is started here.
                    if (ability == null || (ability.carrier.isLocal && evnt.reconnect.value == 0)) break;
                    // An item's use names the item's drop: the item is the ability's source while it starts, as on the server.
                    var itemAbility = ability as BaseItemAbility;
                    var drop = GetTarget(evnt.sourceId.value) as DropObject;
                    if (itemAbility != null && drop != null) itemAbility.ItemSource.value = drop.Item;
                    ability.CurrentSource = drop;
                    ability.Trigger(GetTarget(evnt.targetId.value));
                    if (itemAbility != null) itemAbility.ItemSource.value = null;
                    break;
                }
                case GameEventType.EndAbility:
                {
                    var evnt = new EndAbilityEvent();
                    evnt.Deserialize(info);
                    var ability = GetAbility(evnt.instanceId, evnt.abilityId.value);
                    var status = ability != null ? ability.CurrentTargetStatus.value : null;
                    if (status == null || status.Target.instanceId != evnt.targetId.value) break;
                    if (evnt.isDone.value) ability.Done(status.Target);
                    else ability.Cancel(false);
                    break;
                }
                case GameEventType.AbilityStartFailed:
                {
                    var evnt = new StartAbilityFailedEvent();
                    evnt.Deserialize(info);
                    var player = GetTarget(evnt.instanceId) as PlayerObject;
                    if (player != null) player.PlayerAbilities.TryCancelCurrentAbility(false);
                    break;
                }
                case GameEventType.Teleport:
                {
                    var evnt = new TeleportEvent();
                    evnt.Deserialize(info);
                    var player = GetTarget(evnt.instanceId) as PlayerObject;
                    var cage = GetTarget(evnt.cageId.value) as Cage;
                    if (player != null && cage != null) cage.Lock(player);
                    break;
                }
            }
        }

        /// <summary>
        /// The ability with the id of the player with the instance id, or null.
        /// </summary>
        private BaseAbility GetAbility(int instanceId, int abilityId)
        {
            var player = GetTarget(instanceId) as PlayerObject;
            return player != null ? player.PlayerAbilities.GetAbilityById(abilityId) : null;
        }

        /// <summary>
        /// Disposes every instance but the level and empties the lists.
        /// </summary>
        public void ClearLevel()
        {
            _survivorConnections.Dispose();
            foreach (var instance in instances.ToArray())
            {
                if (instance != this) instance.Dispose();
            }
            instances.Clear();
            players.Clear();
            survivors.Clear();
            maniacs.Clear();
            maniac = null;
            doors.Clear();
            gates.Clear();
            exits.Clear();
            generators.Clear();
            cages.Clear();
            drops.Clear();
            _ready.value = false;
        }

        public override void Dispose()
        {
            if (Disposed) return;
            Disposing = true;

            LevelAbilities.DisposeSafe(ref LevelAbilities);
            LevelVisibility.DisposeSafe(ref LevelVisibility);
            ClearLevel();
            scheduler.Clear();
            if (pathfinding != null && pathfinding.astar != null)
                UnityEngine.Object.Destroy(pathfinding.astar.gameObject);
            pathfinding = null;
            InterruptManiacStream.DisposeSafe(ref InterruptManiacStream);

            base.Dispose();
        }
    }
}
