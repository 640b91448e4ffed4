using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Diagnostics.Profiler;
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

        public override ICell<Point> Position
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// True once the players and the map objects are initialised (InitAll).
        /// </summary>
        public ICell<bool> ReadyStream
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> powerOn
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<int> generatorsLeft
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<int> activeSurvivors
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<int> woundedSurvivors
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<int> lockedSurvivors
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<int> escapedSurvivors
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> noAlive
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> survivorsLoose
        {
            get { throw new NotImplementedException(); }
        }

        public void InitStates(int clientSendRate)
        {
            throw new NotImplementedException();
        }

        public void InitDistancesAndVisibility(List<GameInstance> instances, bool isServer = false, IRaycaster raycaster = null)
        {
            throw new NotImplementedException();
        }

        public void InitAll()
        {
            throw new NotImplementedException();
        }

        public void AddInstance(GameInstance instance)
        {
            throw new NotImplementedException();
        }

        public GameInstance GetTarget(int instanceId)
        {
            throw new NotImplementedException();
        }

        public SpawnData GetRandomSpawnPoint(SpawnType type)
        {
            throw new NotImplementedException();
        }

        public Point GetRandomPoint()
        {
            throw new NotImplementedException();
        }

        public void SendNotification(MinimapNotification notification)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every instance's create info (event 1).
        /// </summary>
        public StartGameMessage SerializeAll()
        {
            throw new NotImplementedException();
        }

        public void Deserialize(StartGameMessage message)
        {
            throw new NotImplementedException();
        }

        public void ApplyUpdate(UpdateStateMessage message)
        {
            throw new NotImplementedException();
        }

        public void ClearLevel()
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
