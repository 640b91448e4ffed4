using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using GameCore.Common.Game.Multiplayer;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;

namespace GameSimulation.Core
{
    /// <summary>
    /// The Photon plugin of a match room (the room the lobby made, by its id): it runs the room's match in a
    /// Simulation ticked by a timer, joins each actor by its room token, and passes the players' events to
    /// the match. Events and the backend's answers are queued and taken by the Simulation at the start of
    /// each tick. The ticks are the server's timer, and the match's clock is the server's clock.
    /// </summary>
    public class GameCorePlugin : PluginGameHost, IRoomPlugin
    {
        private const int TickMilliseconds = 50;

        // Client events of the match, as PhotonMultiplayer sends them; the inputs are PlayerRelay's.
        private const byte PlayerReadyCode = 101;
        private const byte EndGameCode = 105;
        private const byte ForceUpdateCode = 107;

        private readonly object _sync = new object();
        private readonly ConcurrentQueue<Action> _messages = new ConcurrentQueue<Action>();
        private Simulation _simulation;
        private bool _starting;

        public void OnCreate(IPluginHost room)
        {
            Room = room;
            _simulation = new Simulation(this);
            _simulation.Init(Resources.Load<TextAsset>("config/ai").text);
            if (!_simulation.RestoreRoom(room.RoomName))
            {
                Log("No match was made for this room");
                return;
            }

            var map = _simulation.Map;
            lock (_sync)
            {
                _simulation.StartGame(room.CreateTimer(Tick, TickMilliseconds, TickMilliseconds), room.StopTimer, FetchMessages,
                    JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Config/" + map).text),
                    Resources.Load<TextAsset>("Config/" + map + "-graph").bytes,
                    Resources.Load<TextAsset>("Config/" + map + "-graph-settings").text,
                    !Config.BotsOff, false);
                _simulation.level.timer = new GameTimer(() => room.ServerTime);
            }
        }

        public void OnJoin(PluginActor actor)
        {
            var token = actor.Properties["token"] as string;
            _messages.Enqueue(() =>
            {
                if (!_simulation.JoinRoom(token, actor.ActorNr))
                    Log("Actor " + actor.ActorNr + " has no place in the match");
            });
        }

        public void OnLeave(PluginActor actor)
        {
            long userId;
            if (long.TryParse(actor.NickName, out userId))
                _messages.Enqueue(() => _simulation.LeaveRoom(userId));
        }

        public void OnEvent(PluginActor actor, byte eventCode, object content)
        {
            var actorNr = actor.ActorNr;
            var bytes = content as byte[];
            switch (eventCode)
            {
                case PlayerReadyCode:
                    _messages.Enqueue(() => PlayerReady(actorNr));
                    break;
                case EndGameCode:
                    _messages.Enqueue(() => _simulation.PlayerEndGame(actorNr));
                    break;
                case ForceUpdateCode:
                    _messages.Enqueue(() => _simulation.ForceUpdate(actorNr));
                    break;
                case PlayerRelay.MoveInputCode:
                    _messages.Enqueue(() => _simulation.GameMoveInput(actorNr, MoveInput.Parser.ParseFrom(bytes)));
                    break;
                case PlayerRelay.UseAbilityInputCode:
                    _messages.Enqueue(() => _simulation.GameUseAbilityInput(actorNr, UseAbilityInput.Parser.ParseFrom(bytes)));
                    break;
                case PlayerRelay.CancelAbilityInputCode:
                    _messages.Enqueue(() => _simulation.GameCancelAbilityInput(actorNr, CancelAbilityInput.Parser.ParseFrom(bytes)));
                    break;
                case PlayerRelay.InspectPlayerInputCode:
                    _messages.Enqueue(() => _simulation.GameInpectPlayerInput(actorNr, InspectPlayerInput.Parser.ParseFrom(bytes)));
                    break;
                case PlayerRelay.EmotionInputCode:
                    _messages.Enqueue(() => _simulation.GameEmotionInput(actorNr, EmotionInput.Parser.ParseFrom(bytes)));
                    break;
            }
        }

        public void OnClose()
        {
            lock (_sync)
                _simulation.Dispose();
        }

        /// <summary>
        /// The match starts once every player of the full room is ready; the backend is told of it first.
        /// </summary>
        private void PlayerReady(int actorNr)
        {
            _simulation.PlayerReady(actorNr);
            if (_starting || _simulation.Started || !_simulation.CheckRoom())
                return;

            _starting = true;
            var humans = _simulation.GetPlayers().Where(player => !player.isBot).ToDictionary(player => player.userId, player => player.characterId);
            SendStartMatch((int) _simulation._room.Map, humans, started =>
            {
                if (started)
                    _simulation.StartGame();
            });
        }

        /// <summary>
        /// The backend's answers are taken by the match at the start of a tick, as the players' events are.
        /// </summary>
        protected override void RunAnswer(Action callback)
        {
            _messages.Enqueue(callback);
        }

        private void FetchMessages()
        {
            Action message;
            while (_messages.TryDequeue(out message))
                message();
        }

        private void Tick()
        {
            // A tick that comes while the previous one still runs is skipped.
            if (!Monitor.TryEnter(_sync))
                return;
            try
            {
                _simulation.Tick();
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }
    }
}
