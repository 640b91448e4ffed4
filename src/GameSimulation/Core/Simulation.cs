using System;
using System.Collections;
using System.Collections.Generic;
using GameCore;
using GameCore.Data;
using GameCore.Diagnostics.Profiler;
using GameCore.Net.Rest.Server;
using GameCore.Pathfinding;
using GameCore.Tools;
using GameSimulation.Utils;
using UniRx;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace GameSimulation.Core
{
    /// <summary>
    /// Hosts one room and one GameCore. Most calls are no-ops until StartGame has created the game.
    /// </summary>
    public class Simulation : IDisposable
    {
        private IGameHost _host;
        public bool Started { get { return _game != null && _game.Started; }}
        public global::GameCore.Common.Game.Level level { get { return _game; } }
        public RoutineScheduler Scheduler { get { return _game != null ? _game.scheduler : null; } }
        
        public Room _room;
        GameCore _game;
        private object _timer;
        private Action<object> _stopTimer;
        private Action _fetchMessages;

        public IStream<EndGameMessage> OfflineGameEnded
        {
            // Reads _game without a null check, so it is only usable after StartGame.
            get { return _game.OfflineGameEnded; }
        }
        
        public string Map
        {
            get { return _room != null ? _room.Map.ToString("G") : null; }
        }

        ConnectionCollector _connections = new ConnectionCollector();
        
        public Simulation(IGameHost host)
        {
            _host = host;
        }

        public void Init(string aiConfig)
        {
            GameDataStorage.Init(aiConfig);
        }

        public bool RestoreRoom(string roomId)
        {
            _room = Room.GetRoomByRoomId(roomId);
            return _room != null;
        }

        public void CreateOfflineRoom(Map map)
        {
            _room = new Room(map);
        }

        public bool JoinRoom(PlayerData player)
        {
            return _room != null && _room.AddPlayer(player);
        }

        public bool JoinRoom(string token, int actorNr)
        {
            return _room != null && _room.UseGameToken(token, actorNr);
        }

        /// <summary>
        /// Creates and initialises the game. StartGame(int) must come later because it uses _game
        /// and _room.
        /// </summary>
        public void StartGame(object timer, Action<object> stopTimer,
            Action fetchMsgs, LevelData levelData, byte[] pathfindingGraph, string pathfindingSettings, bool botsOn = true, bool doProfiling = true)
        {
            ProcessorInfo profiler = null;
            if (doProfiling)
                profiler = ProcessorProfiler.GetNewProfiler();
            _fetchMessages = fetchMsgs;

            _game = new GameCore(_host);
            _timer = timer;
            _stopTimer = stopTimer;
            _game.scheduler.Profiler = profiler;
            _game.BotsOn = botsOn;
            
            // Pathfinding is built only when bots are on, so _game.pathfinding stays unset
            // otherwise.
            if (botsOn)
            {
                _game.pathfinding = new AStarCarrier(_game.scheduler, pathfindingGraph,
                    pathfindingSettings);
                _game.pathfinding.astar.Profiler = profiler;
            }
            _game.Init(levelData);
        }

        /// <summary>
        /// Messages are fetched on every tick, even before the game starts. The timer advances only
        /// after the game starts. EndTick runs on both paths, so every StartTick has a matching
        /// EndTick.
        /// </summary>
        public void Tick()
        {            
            if (_game == null || _game.Disposed || _game.Disposing)
                return;
            var profiler = _game.Profiler;
            if (profiler != null)
                profiler.StartTick();
            if (profiler != null)
                profiler.Inputs.Start();
            _fetchMessages?.Invoke();
            if (profiler != null)
                profiler.Inputs.Stop();
            if (!_game.Started)
            {
                if (profiler != null)
                    profiler.EndTick();
                return;
            }
            _game.timer.Tick();
            if (profiler != null)
                profiler.EndTick();
        }

        public void LeaveRoom(long userId)
        {
            if (_game != null)
            {
                _game.Disconnect(userId, true);
            }
        }

        public List<PlayerData> GetPlayers()
        {
            // Returns the room's own list, so changes made through it affect the room. With no
            // room, it returns a fresh empty list.
            return _room == null ? new List<PlayerData>() : _room.players;
        }

        public bool CheckRoom(Role role)
        {
            return _room != null && _room.HasSlot(role);
        }

        public bool CheckRoom()
        {
            return _room != null && _room.RoomState == RoomState.Ready;
        }

        public bool CheckPlayerCanJoin(long userId)
        {
            return _game != null && _game.CheckPlayerCanJoin(userId);
        }
        
        public void PlayerReady(int actorNr)
        {
            if (_room == null)
                return;

            _room.PlayerReady(actorNr);
            if (_game == null)
                return;
            // Rejoin is attempted only in online mode.
            if (!Config.IsOfflineSimulation)
                _game.TryRejoin(actorNr);
        }

        public void ForceUpdate(int actorNr)
        {
            if (_game == null)
                return;
            
            _game.ForceUpdate(actorNr);
        }

        public void StartGame(int clientSendRate = 0)
        {
            // The subscription is added to _connections so that ResetGame disposes it.
            _game.LevelReady.Listen(() => LevelReady.Send(), Priority.Normal).AddTo(_connections);
            _game.Start(_room.players, clientSendRate);
            _room.Start();
        }

        public void GameMoveInput(int actorNr, MoveInput inputMessage)
        {
            if(_game!=null)
            {
                _game.SendMoveInput(actorNr, inputMessage);
            }
        }

        public void GameUseAbilityInput(int actorNr, UseAbilityInput inputMessage)
        {
            if(_game!=null)
            {
                _game.SendUseAbilityInput(actorNr, inputMessage);
            }
        }

        public void GameCancelAbilityInput(int actorNr, CancelAbilityInput inputMessage)
        {
            if(_game!=null)
            {
                _game.SendCancelAbilityInput(actorNr, inputMessage);
            }
        }

        public void GameInpectPlayerInput(int actorNr, InspectPlayerInput inputMessage)
        {
            if(_game!=null)
            {
                _game.SendInspectPlayerInput(actorNr, inputMessage);
            }
        }

        public void GameEmotionInput(int actorNr, EmotionInput inputMessage)
        {
            if(_game!=null)
            {
                _game.SendEmotionInput(actorNr, inputMessage);
            }
        }
        
        public void StartCoroutine(IEnumerator coro)
        {
            _game.scheduler.StartCoroutine(coro);
        }

        public void PlayerEndGame(int actorNr)
        {
            if (_game != null)
            {
                _game.ForceEndGame(actorNr);
            }
        }

        public EmptyStream LevelReady = new EmptyStream();
        /// <summary>
        /// Disposes the game before the room. The timer is stopped through the caller's callback,
        /// then all references are cleared, so Tick returns early afterwards.
        /// </summary>
        public void ResetGame()
        {
            if (_game != null)
            {
                _game.Dispose();
                _game = null;
            }

            if (_room != null)
            {
                _room.Dispose();
                _room = null;
            }
            if (_timer != null && _stopTimer != null)
            {
                _stopTimer(_timer);
                _timer = null;
            }
            _stopTimer = null;
            _fetchMessages = null;
            _timer = null;
            _host = null;
            LevelReady.DisposeSafe(ref LevelReady);
            if (_connections != null)
                _connections.Dispose();
            _connections = null;
        }
        
        public bool Disposed { get; private set; }
        public void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            ResetGame();
        }
    }
}
