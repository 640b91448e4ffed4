/*
 * Drives an online match over Photon. The client connects to master, joins a shared "Lobby" room
 * run by a matchmaking plugin, receives a room assignment, leaves the lobby and joins or rejoins
 * the game room, then feeds start, update and end events into LevelController. Room id, room token
 * and map are persisted in PlayerPrefs. Their presence decides whether a server event is read as a
 * game or a lobby message, and whether a master connection leads to a game room or signals lobby
 * readiness. Flags such as _waitingForJoin and _waitingForUpdate carry state between Photon
 * callbacks. Lost in-game connections are retried by RejoinCoro for a bounded time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI;
using GameCore.UI.Map;
using GameCore.UI.Rewards;
using GameSimulation;
using Google.Protobuf;
using UniRx;
using UnityEngine;

namespace GameCore.Multiplayer
{  
    public class PhotonMultiplayer : Photon.PunBehaviour, IMultiplayer, IDisposable
    {
        /// <summary>
        /// OnBrokenConnection shortens the rejoin window to 2 seconds and turns a failed rejoin
        /// into a lost match. Other modes allow 30 seconds and end with a disconnect and an error
        /// popup.
        /// </summary>
        public enum ReconnectModes
        {
            None,
            OnStart,
            OnBrokenConnection
        }

        /// <summary>
        /// Static and public. In this class it is set to OnBrokenConnection in OnUnpause and reset
        /// to None in OnFailedReconnect.
        /// </summary>
        public static ReconnectModes ReconnectMode = ReconnectModes.None;

        /// <summary>
        /// Every environment other than Production gets the first host. ConnectOrTimeout connects
        /// to this host on port 5055.
        /// </summary>
        public static string serverAddress
        {
            get
            {
                if (RestClient.Inst.Environment != GameCore.Net.Rest.Environment.Production)
                    return "203.0.113.10";
                else
                    return "game.server.example";
            }
        }

        private long _userId;
        /// <summary>
        /// True when no complete game room is stored and no game end is in progress.
        /// OnConnectionFail and OnConnectionError use it to treat lobby drops differently from
        /// in-game drops.
        /// </summary>
        private bool _inLobby { get { return (string.IsNullOrEmpty(roomId) || string.IsNullOrEmpty(_token)) && !_ending; } }
        /// <summary>
        /// User ids currently placed in matchmaking slots. Each update-room event is compared
        /// against this list so only changed slots are freed or filled.
        /// </summary>
        private List<long> _playersIds = new List<long>();
        private IDisposable _bind;
        /// <summary>
        /// True while an in-game connection is being restored. It keeps RejoinCoro looping, is
        /// exposed as badConnection, and is cleared in OnJoinedRoom once the rejoin succeeds.
        /// </summary>
        private Cell<bool> _gameNotConnected = new Cell<bool>();
        /// <summary>
        /// Sliding window of sampled pings for lobby monitoring, trimmed to
        /// CapasityOfPingsLinkedList entries.
        /// </summary>
        private LinkedList<int> pings = new LinkedList<int>();

        private bool _started;
        private bool _endGameSent;
        private bool _reconnectMode;
        private bool _ending;
        /// <summary>
        /// Set when a room assignment arrives or a rejoin starts. It makes OnConnectedToMaster call
        /// JoinRoom instead of ReJoinRoom and makes OnJoinedRoom treat the joined room as the game
        /// room rather than the lobby.
        /// </summary>
        private bool _waitingForJoin;
        /// <summary>
        /// Set when the connection breaks, so that the first state update afterwards resets the
        /// local relay and hides the blocker.
        /// </summary>
        private bool _waitingForUpdate;
        private int _reconnectsRemaining;

        /// <summary>
        /// Kept in PlayerPrefs so an assigned game room outlives an app restart. An empty string
        /// means no room, and Connect with reconnect=false clears it.
        /// </summary>
        public static string roomId
        {
            get { return PlayerPrefs.GetString("roomId", string.Empty); }
            set { PlayerPrefs.SetString("roomId", value); }
        }

        /// <summary>
        /// Paired with roomId. Both must be non-empty for the client to count as being in a game.
        /// </summary>
        private string _token
        {
            get { return PlayerPrefs.GetString("roomToken", string.Empty); }
            set { PlayerPrefs.SetString("roomToken", value); }
        }

        private string _playerToken;
        private int _playerCharacterId;

        /// <summary>
        /// Map index from the join-room event. It is copied into StateMachine.currentMap when the
        /// game room is first entered and defaults to 0.
        /// </summary>
        private int _map
        {
            get { return PlayerPrefs.GetInt("roomMap", 0); }
            set { PlayerPrefs.SetInt("roomMap", value); }
        }

        /// <summary>
        /// Restored on Disconnect. The start-game event may replace it with a server-provided rate.
        /// </summary>
        private const int defaultSendRate = 10;

        /// <summary>
        /// Pending connect timeout. OnConnectedToMaster or Disconnect stops it, so a connection
        /// that succeeds in time is not switched to offline.
        /// </summary>
        private IEnumerator _connectCoro;
        /// <summary>
        /// Null until lobby event 4 assigns it, and PingMonitoring is only started after that
        /// assignment.
        /// </summary>
        private PingMonitoringParameters pingMonitoringParameters;
        /// <summary>
        /// Counts samples whose window average reached MaxAveragePing. Later good samples never
        /// lower it.
        /// </summary>
        private int currentCountOfExceeding;
        private Coroutine _pingMonitoringCoro;
        private bool reconnecting;
        
        public ICell<bool> badConnection { get { return _gameNotConnected; }}

        private void Awake()
        {
            NetworkingPeer.ConnectingError += OnConnectionError;
            // Plain assignment, so any handler installed earlier is replaced. OnDestroy sets it
            // back to null.
            PhotonNetwork.OnEventCall = OnCommonEventCall;

            PhotonNetwork.sendRate = defaultSendRate;
            // The serialize rate is always kept equal to the send rate, here and wherever the rate
            // changes.
            PhotonNetwork.sendRateOnSerialize = PhotonNetwork.sendRate;
        }

        private void Start()
        {
            // Unsubscribed in OnDestroy.
            StateMachine.Instance.OnUnpause += OnUnpause;
        }

        /// <summary>
        /// If a game room is stored but Photon is no longer in a room after unpausing, starts the
        /// broken-connection rejoin. If the client is still in the room, nothing happens.
        /// </summary>
        private void OnUnpause()
        {
            if (!string.IsNullOrEmpty(roomId) && !string.IsNullOrEmpty(_token))
            {
                Debug.Log("Unpause while playing");

                if (PhotonNetwork.inRoom)
                    return;

                Debug.Log("inRoom: false, reconnect");

                ReconnectMode = ReconnectModes.OnBrokenConnection;
                // Cleared so the next OnConnectedToMaster takes the ReJoinRoom path; ReJoinRoom
                // sets the flag again for OnJoinedRoom.
                _waitingForJoin = false;
                _gameNotConnected.value = true;
                _waitingForUpdate = true;
                if (UIMap.isReady)
                    UIMap.inst.blockerUI.SetActiveSafe(true);
                StartCoroutine(RejoinCoro());
            }
        }

        private void OnDestroy()
        {
            NetworkingPeer.ConnectingError -= OnConnectionError;
            StateMachine.Instance.OnUnpause -= OnUnpause;

            PhotonNetwork.OnEventCall = null;
        }

        /// <summary>
        /// Only events from actor 0, the server side, are handled. Lobby and game events reuse the
        /// same codes (1, 2, 3) with different meanings, so the stored room id and token decide
        /// which handler reads them. Once a game is ending, lobby events are dropped.
        /// </summary>
        private void OnCommonEventCall(byte eventCode, object content, int senderId)
        {
            if (senderId > 0) // Photon sends messages from master as actorNr = 0
                return;

            if (!string.IsNullOrEmpty(roomId) && !string.IsNullOrEmpty(_token))
                OnEventCall(eventCode, content);
            else if (!_ending)
                OnLobbyCall(eventCode, content);
        }

        /// <summary>
        /// With reconnect=false the stored room id is cleared, so the master connection goes down
        /// the lobby path. When Photon is already connected, the connected callback runs
        /// immediately instead of opening a new connection.
        /// </summary>
        public void Connect(long userId, bool reconnect)
        {
            _userId = userId;
            _reconnectMode = reconnect;

            if (!reconnect)
                roomId = string.Empty;

            if (PhotonNetwork.connected)
                OnConnectedToMaster();
            else
                StartCoroutine(_connectCoro = ConnectOrTimeout(3f));
        }

        /// <summary>
        /// Starts the master connection, then switches offline unless OnConnectedToMaster stops
        /// this coroutine first. For example, with a timeout of 3 the switch happens 3 seconds
        /// after the connect call.
        /// </summary>
        IEnumerator ConnectOrTimeout(float timeout)
        {
            PhotonNetwork.ConnectToMaster(serverAddress, 5055, "YOUR_PHOTON_APP_ID", string.Empty);

            yield return new WaitForSeconds(timeout);
            MultiplayerCarrier.instance.SwitchToOffline();
            yield break;
        }

        /// <summary>
        /// Keeps the token and character id for the join-lobby event sent from OnJoinedRoom. The
        /// nickname uses the _userId stored by Connect, so Connect must run first.
        /// </summary>
        public void JoinLobby(string token, long userId, string username, int characterId, int league, int level, int skillLevel)
        {
            _playerToken = token;
            _playerCharacterId = characterId;

            PhotonNetwork.player.NickName = string.Empty + _userId;

            // Photon TTLs are in milliseconds, so a dropped lobby player is kept for 1 second and
            // an empty lobby room for 30 seconds.
            PhotonNetwork.JoinOrCreateRoom("Lobby", new RoomOptions() { Plugins = new[] { "MatchmakingPlugin" }, PlayerTtl = 1000, EmptyRoomTtl = 30000 }, TypedLobby.Default);
        }

        void JoinRoom()
        {
            // Starts the 30-second start watchdog before joining, so a room that never starts
            // leads to a disconnect.
            StartCoroutine(WaitForStartCoro());

            PhotonNetwork.player.NickName = string.Empty + _userId;

            PhotonNetwork.player.CustomProperties["userId"] = _userId;

            // A PlayerTtl of 15000 ms gives a dropped player 15 seconds to rejoin with ReJoinRoom.
            // The token property was set earlier in OnConnectedToMaster.
            PhotonNetwork.JoinOrCreateRoom(roomId, new RoomOptions() { Plugins = new[] { "GameCorePlugin" }, PlayerTtl = 15000, EmptyRoomTtl = 60000 }, TypedLobby.Default);
        }

        /// <summary>
        /// Rejoins the stored room as the same player. _waitingForJoin makes OnJoinedRoom treat it
        /// as the game room.
        /// </summary>
        void ReJoinRoom()
        {
            _waitingForJoin = true;

            PhotonNetwork.player.NickName = string.Empty + _userId;

            PhotonNetwork.player.CustomProperties["userId"] = _userId;

            PhotonNetwork.ReJoinRoom(roomId);
        }

        public void LeaveRoom()
        {
            // Passing false leaves the room outright. After the lobby assignment, the return to
            // master triggers OnConnectedToMaster, which then joins the assigned game room.
            PhotonNetwork.LeaveRoom(false);
        }

        void IMultiplayer.Disconnect()
        {
            Disconnect();
        }
        
        /// <summary>
        /// Stops any pending connect timeout, resets per-match flags and restores the default send
        /// rate. Unless switching offline, it resets the level and picks the next state:
        /// PortalBattle for a normal session or a broken-connection reconnect, otherwise Ready. For
        /// example, Connect(id, true) with ReconnectMode None leads to Ready. The stored room id
        /// and token are left as they are.
        /// </summary>
        public void Disconnect(bool switchToOffline = false)
        {
            if (_connectCoro != null)
            {
                StopCoroutine(_connectCoro);
                _connectCoro = null;
            }

            _playersIds.Clear();

            _started = false;
            _endGameSent = false;
            _waitingForJoin = false;
            _waitingForUpdate = false;
            _ending = false;

            PhotonNetwork.Disconnect();
            PhotonNetwork.sendRate = defaultSendRate;
            PhotonNetwork.sendRateOnSerialize = PhotonNetwork.sendRate;

            if (!switchToOffline)
            {
                LevelController.instance.Reset();
                StateMachine.State = !_reconnectMode || ReconnectMode == ReconnectModes.OnBrokenConnection
                    ? StateMachine.GameState.PortalBattle
                    : StateMachine.GameState.Ready;
            }

            _reconnectMode = false;
        }

        /// <summary>
        /// Inside the lobby room, asks the server to remove the player via event 1 with a ping
        /// report; outside it, disconnects through the carrier. The average is only computed when
        /// high ping is reported, which PingMonitoring does after filling its window.
        /// </summary>
        public void LeaveLobby(bool highAveragePing = false)
        {
            if (PhotonNetwork.room != null && PhotonNetwork.room.Name == "Lobby")
                RaiseEvent(1, // leave lobby
                    new PingMonitor
                    {
                        HighAveragePing = highAveragePing,
                        AveragePing = highAveragePing ? (int) pings.Average() : 0
                    });
            else
                MultiplayerCarrier.instance.Disconnect();
        }

        public void Dispose()
        {
        }

        public void PlayerReady()
        {
            RaiseEvent(101);
            // Resumes the message queue that OnJoinedRoom paused before InitGame, releasing the
            // game events held until the scene was ready.
            PhotonNetwork.isMessageQueueRunning = true;
        }

        public void ForceUpdate()
        {
            RaiseEvent(107);
        }

        public void StartGame()
        {
            RaiseEvent(2);
        }

        /// <summary>
        /// Sends event 105 at most once per match. Disconnect clears the flag for the next match.
        /// </summary>
        public void EndGame()
        {
            if (_endGameSent)
                return;

            RaiseEvent(105);
            _endGameSent = true;
        }

        /// <summary>
        /// Serializes the protobuf message into the event payload, or sends no payload. Every call
        /// in this class uses the unreliable default.
        /// </summary>
        void RaiseEvent(byte eventCode, IMessage message = null, int actorNr = 0, bool reliable = false)
        {
            PhotonNetwork.RaiseEvent(eventCode,
                message != null ? message.ToByteArray() : null,
                reliable, null);
        }

        public override void OnConnectedToMaster()
        {
            if (_connectCoro != null)
            {
                StopCoroutine(_connectCoro);
                _connectCoro = null;
            }

            // A half-stored pair is wiped, and the carrier's connected stream tells listeners that
            // lobby matchmaking can start.
            if (string.IsNullOrEmpty(roomId) || string.IsNullOrEmpty(_token))
            {
                roomId = string.Empty;
                _token = string.Empty;

                MultiplayerCarrier.instance.connectedStream.Send();
                return;
            }
            
            PhotonNetwork.player.CustomProperties["token"] = _token;

            // A fresh assignment joins or creates the room; otherwise the stored room is rejoined.
            if (_waitingForJoin)
                JoinRoom();
            else
                ReJoinRoom();
        }

        /// <summary>
        /// Without _waitingForJoin the joined room is the lobby, so the join-lobby request is sent.
        /// With it, the room is the game room: the flag is cleared, a recovering client asks for a
        /// full update, and a scene that is not yet ready gets its map and InitGame.
        /// </summary>
        public override void OnJoinedRoom()
        {
            Debug.Log("OnJoinedRoom");

            if (!_waitingForJoin)
            {
                RaiseEvent(3, // join lobby
                    new global::JoinLobby
                    {
                        Token = _playerToken,
                        CharacterId = _playerCharacterId,
                        Build = RestClient.Inst.build
                    });
            }
            else
            {
                _waitingForJoin = false;

                if (_gameNotConnected.value)
                {
                    _gameNotConnected.value = false;
                    ForceUpdate();
                }

                // When the scene is already running, as after a mid-game rejoin, the game is not
                // initialized again.
                if (GameSceneInitializator.Ready)
                    return;

                // Queued game events are held until PlayerReady turns the queue back on.
                PhotonNetwork.isMessageQueueRunning = false;
                StateMachine.currentMap = _map;

                StateMachine.Instance.InitGame();
            }
        }

        /// <summary>
        /// Samples the ping every TimeToPingMonitoring seconds and stops once a room is being
        /// joined. The loop ends when the exceed count passes MaxCountOfExceeding. For example,
        /// with MaxCountOfExceeding 1 the lobby is left after the second over-limit average, at
        /// count 2.
        /// </summary>
        IEnumerator PingMonitoring()
        {
            while (currentCountOfExceeding <= pingMonitoringParameters.MaxCountOfExceeding)
            {
                yield return new WaitForSeconds(pingMonitoringParameters.TimeToPingMonitoring);

                if (_waitingForJoin)
                    yield break;

                pings.AddLast(PhotonNetwork.GetPing());

                // The average is only checked once the window is full; dropping the oldest sample
                // keeps exactly CapasityOfPingsLinkedList entries.
                if (pings.Count > pingMonitoringParameters.CapasityOfPingsLinkedList)
                {
                    pings.RemoveFirst();

                    if (pings.Average() >= pingMonitoringParameters.MaxAveragePing)
                    {
                        currentCountOfExceeding++;
                    }
                }
            }

            LeaveLobby(true);

            yield break;
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            short code = (short) codeAndMsg[0];
            string msg = (string) codeAndMsg[1];

            // game is in progress
            if (code == 32746)
            {
                // The stored room is kept here, only the pending-join flag is cleared.
                _waitingForJoin = false;
                return;
            }

            // room has been outlived or reached max capacity
            if (code == 32748 || code == 32758)
            {
                // Only a reconnect-mode session disconnects here. In every branch but the
                // game-in-progress one, the room id and token are wiped so the next master
                // connection goes to the lobby.
                if (_reconnectMode)
                    MultiplayerCarrier.instance.Disconnect();

                roomId = string.Empty;
                _token = string.Empty;
                _waitingForJoin = false;
            }
            else
            {

                MultiplayerCarrier.instance.Disconnect();

                roomId = string.Empty;
                _token = string.Empty;
                _waitingForJoin = false;
            }
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            Debug.Log("OnConnectionFail: " + cause.ToString("G"));
            // Lobby drops are left to OnConnectionError's offline switch.
            if (_inLobby)
                return;
            
            // Only these two causes start an in-game rejoin; ReconnectMode is left unchanged, so
            // the 30-second window applies unless it was already set.
            if (cause == DisconnectCause.DisconnectByClientTimeout ||
                cause == DisconnectCause.InternalReceiveException)
            {
                _waitingForJoin = false;
                _gameNotConnected.value = true;
                _waitingForUpdate = true;
                
                if (UIMap.isReady)
                    UIMap.inst.blockerUI.SetActiveSafe(true);
                StartCoroutine(RejoinCoro());
            }
        }

        /// <summary>
        /// Each pass lasts one second, so time counts seconds. A new connection is opened when
        /// Photon is neither connected nor connecting. Its master callback then calls ReJoinRoom,
        /// and a successful OnJoinedRoom clears _gameNotConnected, which ends the loop. With the
        /// 30-second limit the quit popup appears at 5 seconds; with the 2-second limit the loop
        /// ends at 2, before the popup can show.
        /// </summary>
        IEnumerator RejoinCoro()
        {
            const float allowedReconnectTimeBeforeLeaving = 5f;

            var time = 0f;
            var rejoinLimit = ReconnectMode == ReconnectModes.OnBrokenConnection
                ? 2f
                : 30f;

            
            var msgShown = false;
            var quit = false;
            while (!quit && _gameNotConnected.value && time < rejoinLimit)
            {
                if (!msgShown && time >= allowedReconnectTimeBeforeLeaving)
                {
                    string titleText = UII2Localize.Inst.GetLocalization("Blocker_button_quit");

                    PopupManager.Instance.InitializeErrorDialog(
                        PopupType.ErrorOfBreakConnection,
                        customButtonLabel: titleText,
                        priority: PriorityOfPopupDialog.ErrorDialog,
                        action: () =>
                        {
                            // The quit button goes offline and sets quit, which ends the loop and
                            // skips the timeout popup below.
                            MultiplayerCarrier.instance.SwitchToOffline();
                            quit = true;
                        });

                    msgShown = true;
                }

                if (!quit)
                {
                    if (!PhotonNetwork.connected && !PhotonNetwork.connecting)
                        PhotonNetwork.ConnectUsingSettings(string.Empty);
                }
                
                yield return new WaitForSeconds(1f);
                time++;
            }

            // Timing out outside broken-connection mode disconnects and shows the error popup.
            if (!quit && time >= rejoinLimit && ReconnectMode != ReconnectModes.OnBrokenConnection)
            {
                MultiplayerCarrier.instance.Disconnect();

                PopupManager.Instance.InitializeErrorDialog(
                    PopupType.ErrorOfBreakConnection,
                    priority: PriorityOfPopupDialog.ErrorDialog);
            }

            // Broken-connection mode instead ends the match as a loss; OnFailedReconnect ignores
            // other modes.
            if (_gameNotConnected.value)
                OnFailedReconnect();
        }

        /// <summary>
        /// Handles server messages while in the lobby: server notices, slot updates, room
        /// assignment, forced disconnect and ping monitoring requests.
        /// </summary>
        void OnLobbyCall(byte eventCode, object content)
        {
            switch (eventCode)
            {
                case 100: // server update soon
                    {
                        var updateEvent = ServerUpdateSoon.Parser.ParseFrom((byte[])content);
                        OnServerReboot(updateEvent.TimeRemaining);
                        break;
                    }
                case 101: // version
                    {
                        var updateEvent = ServerApplicationUpdateRequired.Parser.ParseFrom((byte[])content);
                        OnServerApplicationUpdateRequired();
                        break;
                    }
                case 150: // custom message
                    {
                        var updateEvent = ServerCustomMessage.Parser.ParseFrom((byte[])content);
                        OnServerCustomMessage(updateEvent.Title, updateEvent.Description, updateEvent.ForceQuit);
                        break;
                    }
                case 1: // update room
                    {
                        var updateEvent = UpdateRoom.Parser.ParseFrom((byte[])content);

                        // Players are keyed by user id, so a user id repeated within one update
                        // makes Add throw.
                        var players = new Dictionary<long, PlayerData>();
                        foreach (var player in updateEvent.Players)
                            players.Add(player.UserId,
                                new PlayerData
                                {
                                    userId = player.UserId,
                                    characterId = player.CharacterId,
                                    league = player.Rank,
                                    level = player.Level,
                                    username = player.Name
                                });

                        // The list is copied so entries can be removed while iterating. For
                        // example, slots {A, B} and an update {B, C} free A, fill C and leave B
                        // alone.
                        foreach (var playerId in _playersIds.ToList())
                        {
                            if (players.ContainsKey(playerId))
                                continue;

                            MultiplayerCarrier.instance.FreeSlot(playerId);
                            _playersIds.Remove(playerId);
                        }

                        foreach (var playerPair in players)
                        {
                            if (_playersIds.Contains(playerPair.Key))
                                continue;

                            MultiplayerCarrier.instance.FillSlot(playerPair.Value);
                            _playersIds.Add(playerPair.Key);
                        }
                        break;
                    }
                case 2: // join room
                    {
                        var joinEvent = global::JoinRoom.Parser.ParseFrom((byte[])content);

                        roomId = joinEvent.RoomId;
                        _token = joinEvent.Token;
                        _map = joinEvent.Map;
                        
                        // With the room stored and _waitingForJoin set, leaving the lobby leads to
                        // JoinRoom. Later server events are then routed to OnEventCall.
                        _waitingForJoin = true;
                        LeaveRoom();
                        break;
                    }
                case 3: // disconnect
                    {
                        MultiplayerCarrier.instance.Disconnect();
                        break;
                    }
                case 4: // request ping monitoring
                    {
                        var requestEvent = PingMonitoringParameters.Parser.ParseFrom((byte[])content);
                        pingMonitoringParameters = requestEvent;

                        // A new request restarts monitoring with a cleared counter and window.
                        if (_pingMonitoringCoro != null)
                            StopCoroutine(_pingMonitoringCoro);
                        currentCountOfExceeding = 0;
                        pings.Clear();
                        _pingMonitoringCoro = StartCoroutine(PingMonitoring());
                        break;
                    }
            }
        }

        void OnEventCall(byte eventCode, object content)
        {
            // Every game event refreshes each player's RTT with the current ping.
            var ping = PhotonNetwork.GetPing();
            if (LevelController.me != null)
                foreach (var @object in LevelController.level.players)
                    if (@object.PlayerRelay != null)
                        @object.PlayerRelay.RTT.value = (uint) ping;

            switch (eventCode)
            {
                case 1: // start game
                    {
                        _started = true;

                        var startEvent = StartGameMessage.Parser.ParseFrom((byte[])content);
                        LevelController.instance.Output(ActionManager.GameAction.Start, startEvent);

                        // A rate of 0 keeps the current send rate.
                        if (LevelController.level.ClientSendRateState.value != 0)
                        {
                            PhotonNetwork.sendRate = LevelController.level.ClientSendRateState.value;
                            PhotonNetwork.sendRateOnSerialize = PhotonNetwork.sendRate;
                        }

                        // Local input is sent just before each outgoing stream. The subscription
                        // is added to the carrier's tails for later disposal.
                        PhotonHandler.SP.BeforeSendStream.Listen(() => MultiplayerCarrier.instance.SendInput(RaiseEvent), Priority.Max).AddTo(MultiplayerCarrier.instance.tails);
                        break;
                    }
                case 2: // update state
                    {
                        // Updates that arrive before the local player exists are dropped.
                        if (LevelController.me == null)
                            return;

                        if (_waitingForUpdate)
                        {
                            LevelController.me.PlayerRelay.Reset();
                            if (UIMap.isReady)
                                UIMap.inst.blockerUI.SetActiveSafe(false);
                        }

                        _waitingForUpdate = false;

                    
                        var msg = UpdateStateMessage.Parser.ParseFrom((byte[])content);
                        LevelController.me.level.ApplyUpdate(msg);

                        LevelController.instance.Output(ActionManager.GameAction.Update);
                        break;
                    }
                case 3: // end game
                    {
                        // Clearing the room would route later events to the lobby handler, but
                        // _ending blocks that and keeps _inLobby false until Disconnect resets it.
                        roomId = string.Empty;
                        _token = string.Empty;
                        _ending = true;

                        Debug.Log("GAME ENDED");

                        var msg = EndGameMessage.Parser.ParseFrom((byte[]) content);
                        StartCoroutine(SendRequestCoro(msg));
                        break;
                    }
            }
        }

        /// <summary>
        /// Waits 30 seconds and disconnects unless the start event has arrived. _started is only
        /// reset by Disconnect.
        /// </summary>
        IEnumerator WaitForStartCoro()
        {
            yield return new WaitForSeconds(30f);

            if (_started)
                yield break;

            MultiplayerCarrier.instance.Disconnect();

            yield break;
        }

        /// <summary>
        /// Polls every 0.1 seconds until the user info call finishes; the result is not read here.
        /// </summary>
        IEnumerator GetInfoCoro()
        {
            var apiCall = RestClient.Inst.CallUserInfo();
            while (!apiCall.IsDone)
                yield return new WaitForSeconds(0.1f);
            yield break;
        }

        /// <summary>
        /// Rewards are prepared and user info refreshed before the End action is output.
        /// </summary>
        IEnumerator SendRequestCoro(EndGameMessage endGameEvent)
        {
            UIRewards.instance.Prepare(LevelController.me.playerData.characterId);
            yield return GetInfoCoro();
            LevelController.instance.Output(ActionManager.GameAction.End, endGameEvent);
        }

        /// <summary>
        /// Only lobby-time errors switch offline; in-game drops are handled by OnConnectionFail.
        /// </summary>
        void OnConnectionError()
        {
            Debug.Log("OnConnectionError");

            if (_inLobby)
                MultiplayerCarrier.instance.SwitchToOffline();
        }

        /// <summary>
        /// Acts once per broken connection, because the mode is reset to None first. It records a
        /// loss with zero time and reason as the game result and outputs End.
        /// </summary>
        void OnFailedReconnect()
        {
            if (ReconnectMode != ReconnectModes.OnBrokenConnection)
                return;

            Debug.Log("Reconnect failed");

            ReconnectMode = ReconnectModes.None;

            UIRewards.instance.Prepare(LevelController.me.playerData.characterId);
            var endMessage = new EndGameMessage
            {
                Win = false,
                Time = 0,
                Reason = 0
            };
            LevelController.gameResult = endMessage;
            
            LevelController.instance.Output(ActionManager.GameAction.End, endMessage);
        }

        void OnServerReboot(int rebootTimeRemaining)
        {
            string descriptionText = UII2Localize.Inst.GetLocalization("PD_ErrorOfReloadServer_Description");
            
            // Seconds are turned into whole minutes, rounded up. For example, 90 seconds gives 1.5
            // and shows 2.
            string msg = string.Format(descriptionText, Math.Ceiling(rebootTimeRemaining / 60f));
            
            Debug.Log("Server message:  " + msg + System.Environment.NewLine + "Switch to offline");
            
            // Release builds go offline silently; other builds show the reboot popup.
            if (ActionManager.Instance.isReleaseVersion)
                MultiplayerCarrier.instance.SwitchToOffline();
            else
            {
                PopupManager.Instance.InitializeErrorDialog(
                    PopupType.ErrorOfReloadServer,
                    customDescriptionLabel: msg,
                    priority: PriorityOfPopupDialog.ErrorDialog);
            }
        }

        void OnServerApplicationUpdateRequired()
        {
            // Disconnects before showing the version popup.
            MultiplayerCarrier.instance.Disconnect();

            PopupManager.Instance.InitializeErrorDialog(
                PopupType.ErrorOfGameVersion,
                priority: PriorityOfPopupDialog.ErrorDialog);
        }

        void OnServerCustomMessage(string title, string description, bool forceQuit)
        {
            Debug.Log("Server message: " + description + System.Environment.NewLine + "Switch to offline");
            
            // Release builds go offline; other builds show the server's title and description.
            if (ActionManager.Instance.isReleaseVersion)
                MultiplayerCarrier.instance.SwitchToOffline();
            else
            {
                PopupManager.Instance.InitializeErrorDialog(
                    PopupType.Error,
                    title,
                    description,
                    priority: PriorityOfPopupDialog.ErrorDialog);
            }
        }
    }
}
