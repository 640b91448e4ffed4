/*
 * Runs a match entirely on the device: a local Simulation, driven by a GameHost, replaces the
 * server, bots fill the other seats, and host events come back through GameHost.OnEventCall to the
 * level controller. A lobby is built either from scratch by JoinLobby or from an online player
 * list by SwitchFromOnline. Both create the simulation, pick a map, then start JoinCoro, which
 * adds bots until the room check passes and asks the host to start the match. StartGame then loads
 * level data, starts the simulation and a loop that forwards local input, while Update ticks the
 * simulation once PlayerReady has run. Staying paused for about ten seconds calls Disconnect,
 * which tears the session down through Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameCore.Common;
using GameCore.Common.Game.Controller.AI;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Lobby;
using GameCore.UI.Rewards;
using GameSimulation.Core;
using GameSimulation.Core.Lobby;
using GameSimulation.Utils;
using Google.Protobuf;
using UniRx;
using UnityEngine;

namespace GameCore.Multiplayer
{
	public class OfflineMultiplayer : MonoBehaviour, IMultiplayer, IDisposable
	{
        /// <summary>
        /// When non-zero, this value is used as the map instead of a random Map value, in both
        /// JoinLobby and SwitchFromOnline.
        /// </summary>
        public static int mapDebug;
        /// <summary>
        /// Always reports a good connection, since no network link is involved.
        /// </summary>
        public ICell<bool> badConnection { get { return StaticCell<bool>.Intern(false); } }

        /// <summary>
        /// Interval handed to the simulation scheduler between two input sends in RunCoro.
        /// </summary>
        private const int SEND_RATE = 50;
        private PlayerData _currentPlayer;
        private Simulation _simulation;
        private Coroutine _joinCoro;
        private GameHost _gameHost;
        private int _map;
        /// <summary>
        /// Gates Update. PlayerReady sets it, and it is cleared by Disconnect and by the timer
        /// callback passed to the simulation in SendRequestCoro.
        /// </summary>
        private bool _timerOn;
        /// <summary>
        /// Set by LeaveLobby and checked by JoinCoro and the LevelReady handler so that work
        /// already scheduled stops once the player has left.
        /// </summary>
        private bool _isLobbyLeaveRequested;

        /// <summary>
        /// Handle of the running pause countdown, kept so that OnUnpause can stop it.
        /// </summary>
        private Coroutine coroutineCountdownToDisconnect;
        private const float timeToDisconnect = 10;
        private float currentTimeToDisconnect;

        private void Start()
        {
            // Pause events drive the auto-disconnect countdown. OnDestroy removes both handlers
            // again.
            StateMachine.Instance.OnPause += OnPause;
            StateMachine.Instance.OnUnpause += OnUnpause;
        }

        public void Connect(long userId, bool reconnect)
        {
            // Reports the connection as established at once and routes host events to OnEventCall.
            // The arguments play no part in offline play.
            MultiplayerCarrier.instance.connectedStream.Send();
            GameHost.OnEventCall = OnEventCall;
        }

        /// <summary>
        /// Builds a fresh simulation and lobby for the local player as actor 1, then starts
        /// JoinCoro with a random number of bots to add first. Each call replaces any earlier host
        /// and simulation.
        /// </summary>
        public void JoinLobby(string token, long userId, string username, int characterId, int league, int level, int skillLevel)
        {
            _gameHost = new GameHost();
            _simulation = new Simulation(_gameHost);
            Config.OfflineUserId = userId;

            // The AI configuration text is read from Resources and must be loaded before the room
            // is created.
            string aiConfig = Resources.Load<TextAsset>("config/ai").text;
            _simulation.Init(aiConfig);

            ICharacter currentChar = Profile.Inst.value.Characters.Get(characterId);
            _currentPlayer = new PlayerData
            {
                actorNr = 1,
                userId = userId,
                username = username,
                characterId = characterId,
                league = league,
                level = level,
                skillLevel = skillLevel,
                goldLimit = Profile.Inst.value.DailyGoldAvailable.value,
                ready = PlayerReadyState.Ready,
                slots = currentChar.Slots.value,
                aiLevel = 1,
                aiRole = currentChar.Role != Role.Maniac ? AIRole.SURV : AIRole.FAKE
            };

            // An empty inventory slot is added as an empty ItemSlot, so the list keeps one entry
            // per inventory slot. Item levels are raised to at least 1.
            ICollection<IItemSlot> items = currentChar.Inventory.GetAll();
            foreach (var iSlot in items)
            {
                IItem item = iSlot.Object.value;
                _currentPlayer.items.Add(item == null
                    ? new ItemSlot()
                    : new ItemSlot { item = item.Id, count = item.Count.value, unlimited = item.Unlimited.value, level = Math.Max(1, Profile.Inst.value.GetItemLevelCell(item.Id).value) });
            }

            var map = EnumUtil.GetValues<Map>().Random();
            _map = mapDebug != 0 ? mapDebug : (int)map;
            StateMachine.currentMap = _map;
            _simulation.CreateOfflineRoom((Map)_map);

            // If the local player plays the maniac, JoinCoro knows a maniac is already present and
            // adds only survivors.
            bool hasManiac = currentChar.Role == Role.Maniac;
            int startActorNr = 2;
            // The integer overload of Random.Range excludes its upper bound, so this gives 0 to 2
            // survivor bots and the next line gives 0 or 1 maniac bot. JoinCoro adds them at once,
            // before the timed joins.
            int survCount = UnityEngine.Random.Range(0, 3);

            int maniacCount = UnityEngine.Random.Range(0, 2);

            _joinCoro = ActionManager.Instance.StartCoroutine(JoinCoro(hasManiac, startActorNr, survCount, maniacCount));
        }

        /// <summary>
        /// Continues an online lobby offline. Every listed player joins the new room in list order
        /// with actor numbers 1, 2, 3 and so on. Everyone except the local player becomes a bot,
        /// and JoinCoro then fills the remaining seats.
        /// </summary>
        public void SwitchFromOnline(List<PlayerData> players)
        {
            // The event hook is set here because Connect is not called on this path.
            GameHost.OnEventCall = OnEventCall;
            long userId = Profile.Inst.value.UserId.value;
            _gameHost = new GameHost();
            _simulation = new Simulation(_gameHost);
            Config.OfflineUserId = userId;

            string aiConfig = Resources.Load<TextAsset>("config/ai").text;
            _simulation.Init(aiConfig);

            // The local player is located by user id. When the online list does not contain them,
            // a new entry is built from the profile and its lobby slot is filled.
            _currentPlayer = players.FirstMatch(p => p.userId == userId);
            ICharacter currentChar = Profile.Inst.value.Characters.SelectedCharacter.value;

            if (_currentPlayer == null)
            {
                string token = RestClient.Inst.AuthToken;
                string username = Profile.Inst.value.UserName.value;
                int league = Profile.Inst.value.Characters.Get(currentChar.Id).Rating.value;
                int level = currentChar.Level.value;
                int skillLevel = currentChar.SkillLevel.value;
                _currentPlayer = new PlayerData
                {
                    actorNr = 1,
                    userId = userId,
                    username = username,
                    characterId = currentChar.Id,
                    league = league,
                    level = level,
                    skillLevel = skillLevel,
                    goldLimit = Profile.Inst.value.DailyGoldAvailable.value,
                    ready = PlayerReadyState.Ready,
                    slots = currentChar.Slots.value,
                    aiLevel = 1,
                    aiRole = currentChar.Role != Role.Maniac ? AIRole.SURV : AIRole.FAKE,
                };
                MultiplayerCarrier.instance.FillSlot(_currentPlayer);
            }

            // These fields are refreshed from the selected character even when the entry came from
            // the online list, so both paths leave the same state.
            _currentPlayer.level = currentChar.Level.value;
            _currentPlayer.slots = currentChar.Slots.value;
            _currentPlayer.skillLevel = currentChar.SkillLevel.value;
            _currentPlayer.ready = PlayerReadyState.Ready;
            _currentPlayer.goldLimit = Profile.Inst.value.DailyGoldAvailable.value;
            _currentPlayer.aiLevel = 1;
            _currentPlayer.aiRole = currentChar.Role != Role.Maniac ? AIRole.SURV : AIRole.FAKE;

            // Old items from the online entry are dropped before the current inventory is copied
            // in, which avoids duplicated entries.
            _currentPlayer.items.Clear();
            ICollection<IItemSlot> items = currentChar.Inventory.GetAll();
            foreach (var iSlot in items)
            {
                IItem item = iSlot.Object.value;
                _currentPlayer.items.Add(item == null
                    ? new ItemSlot()
                    : new ItemSlot { item = item.Id, count = item.Count.value, unlimited = item.Unlimited.value, level = Math.Max(1, Profile.Inst.value.GetItemLevelCell(item.Id).value) });
            }

            var map = EnumUtil.GetValues<Map>().Random();
            _map = mapDebug != 0 ? mapDebug : (int)map;
            StateMachine.currentMap = _map;
            _simulation.CreateOfflineRoom((Map)_map);

            bool hasManiac = false;
            // Collects every user id in use so that JoinCoro can give each new bot a user id that
            // does not collide with an online player.
            List<long> occupiedUserIds = new List<long>(5);
            int nextActorNr = 1;
            for (int i = 0; i < players.Count; i++)
            {
                var player = players[i];
                // This is a reference comparison. It matches only the exact entry that FirstMatch
                // returned.
                if (player == _currentPlayer)
                {
                    player.actorNr = nextActorNr++;
                }
                else
                {
                    // Existing online players are turned into bots. Their AI level depends on the
                    // local player's role and on the bot's own role, as described at GetBotLevel.
                    LobbyBot.CreateBot(player, nextActorNr++, GetBotLevel(_currentPlayer.role == Role.Maniac, player.role == Role.Maniac));
                }

                occupiedUserIds.Add(player.userId);
                if (player.role == Role.Maniac)
                    hasManiac = true;
                
                _simulation.JoinRoom(player);
            }
            
            // A newly built local player is not in the list, so it takes the next free actor
            // number after all listed players.
            if (!players.Contains(_currentPlayer))
                _currentPlayer.actorNr = nextActorNr++;

            // The counts of 0 and 0 mean no initial bots are added. Only the timed loop in
            // JoinCoro fills the empty seats.
            _joinCoro = ActionManager.Instance.StartCoroutine(JoinCoro(hasManiac, nextActorNr, 0, 0, occupiedUserIds));
        }
        
        public void LeaveRoom()
        {
            _simulation.LeaveRoom(_currentPlayer.userId);
        }

        /// <summary>
        /// Order matters here: the simulation is reset while _simulation is still set, and Dispose
        /// then clears it.
        /// </summary>
        public void Disconnect()
        {
            LevelController.instance.Reset();
            StateMachine.State = StateMachine.GameState.CharacterSelection;
            _timerOn = false;
            _simulation.ResetGame();
            Dispose();
        }

        /// <summary>
        /// The flag is set first, so JoinCoro, which may be waiting, and a later LevelReady
        /// callback both return early instead of continuing.
        /// </summary>
        public void LeaveLobby(bool highAveragePing = false)
        {
            _isLobbyLeaveRequested = true;
            if (_joinCoro != null)
            {
                ActionManager.Instance.StopCoroutine(_joinCoro);
                _joinCoro = null;
            }
            MultiplayerCarrier.instance.Disconnect();
        }

        /// <summary>
        /// Clearing _currentPlayer ends the RunCoro input loop. Removing the static event hook
        /// stops host events from reaching this instance.
        /// </summary>
        public void Dispose()
        {
            _currentPlayer = null;
            _joinCoro = null;
            _simulation?.Dispose();
            _simulation = null;
            GameHost.OnEventCall = null;
        }

        /// <summary>
        /// Marks the local actor ready, starts the simulation's game, and enables per-frame ticking
        /// in Update.
        /// </summary>
        public void PlayerReady()
        {
            _simulation.PlayerReady(_currentPlayer.actorNr);
            _simulation.StartGame(0);
            _timerOn = true;
        }

        /// <summary>
        /// Called by JoinCoro after the host confirms the match. Level loading runs in
        /// SendRequestCoro, which is started before the game state is initialised.
        /// </summary>
        public void StartGame()
        {
            Config.OfflineUserId = Profile.Inst.value.UserId.value;
            Config.BotsOff = !SettingsController.instance.isBotsOn;
            ActionManager.Instance.StartCoroutine(SendRequestCoro());
            StateMachine.Instance.InitGame();
        }

        public void EndGame()
        {
            // The local player's actor number is used; it is 1 in a lobby created by JoinLobby.
            _simulation.PlayerEndGame(_currentPlayer.actorNr);
        }

        /// <summary>
        /// Host event codes: 1 starts the level, 2 applies a state update and then outputs an
        /// update action, and 3 ends the game after a profile refresh. The content is a serialized
        /// protobuf byte array. Other codes are ignored, although RTT is still updated first.
        /// </summary>
        private void OnEventCall(byte eventCode, object content)
        {
            LevelController.me.PlayerRelay.RTT.value = (uint)PhotonNetwork.GetPing();
            switch (eventCode)
            {
                case 1:
                    var startGame = StartGameMessage.Parser.ParseFrom((byte[])content);
                    LevelController.instance.Output(ActionManager.GameAction.Start, startGame);
                    break;
                case 2:
                    var update = UpdateStateMessage.Parser.ParseFrom((byte[])content);
                    LevelController.me.level.ApplyUpdate(update);
                    LevelController.instance.Output(ActionManager.GameAction.Update);
                    break;
                case 3:
                    var endGameEvent = EndGameMessage.Parser.ParseFrom((byte[])content);
                    StartCoroutine(SendRequestCoro(endGameEvent));
                    break;
            }
        }

        /// <summary>
        /// Requests fresh user info and polls every 0.1 seconds until the call reports done,
        /// whether or not it succeeded.
        /// </summary>
        private IEnumerator GetInfoCoro()
        {
            IApiCallProcess apiCall = RestClient.Inst.CallUserInfo();
            while (!apiCall.IsDone)
                yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// The rewards screen is prepared and user info is reloaded before the End action is
        /// output, so the end screen sees the updated profile.
        /// </summary>
        private IEnumerator SendRequestCoro(EndGameMessage endGameEvent)
        {
            UIRewards.instance.Prepare(LevelController.me.playerData.characterId);
            yield return GetInfoCoro();

            LevelController.instance.Output(ActionManager.GameAction.End, endGameEvent);
        }

        /// <summary>
        /// Map data is read from Resources under Config. The graph file and its settings share the
        /// map name, followed by "-graph" and "-graph-settings".
        /// </summary>
        private byte[] LoadPathfindingGraph(string map)
        {
            return Resources.Load<TextAsset>("Config/" + map + "-graph").bytes;
        }

        private string LoadPathfindingSettings(string map)
        {
            return Resources.Load<TextAsset>("Config/" + map + "-graph-settings").text;
        }

        private string LoadLevelData(string map)
        {
            return Resources.Load<TextAsset>("Config/" + map).text;
        }

        /// <summary>
        /// Loads the map's level, pathfinding graph and settings, starts the simulation, and
        /// subscribes to its ready and ended signals. The input loop is then started on the
        /// simulation's own coroutine runner.
        /// </summary>
        private IEnumerator SendRequestCoro()
        {
            // This clears a leave request from earlier, so the new match's LevelReady handler is
            // not skipped.
            _isLobbyLeaveRequested = false;

            string levelData = LoadLevelData(_simulation.Map);
            byte[] pathfindingData = LoadPathfindingGraph(_simulation.Map);
            string pathfindingSettings = LoadPathfindingSettings(_simulation.Map);

            var level = JsonUtility.FromJson<LevelData>(levelData);
            _simulation.StartGame(this, timer => _timerOn = false, null, level, pathfindingData, pathfindingSettings, true, true);
            // The match runs on the engine's clock, as the client's level does.
            _simulation.level.timer = new GameTimer(() => (long) (Time.realtimeSinceStartup * 1000));

            // The subscriptions are stored in the carrier's tails, so they can be disposed
            // together with it.
            _simulation.LevelReady.Listen(() =>
            {
                if (_isLobbyLeaveRequested)
                    return;

                LevelController.instance.Init(_simulation.level);
                LevelController.instance.preparingToStart.value = true;
                UIPrepareToStart.instance.InitScreen(LevelController.me.playerData.role == Role.Maniac,
                    () => LevelController.instance.preparingToStart.value = false);
            }).AddTo(MultiplayerCarrier.instance.tails);

            _simulation.OfflineGameEnded.Listen(msg => StartCoroutine(SendRequestCoro(msg))).AddTo(MultiplayerCarrier.instance.tails);
            // A null _joinCoro signals JoinCoro, which is still waiting, to stop before it calls
            // StartGame a second time.
            _joinCoro = null;

            _simulation.StartCoroutine(RunCoro());
            yield break;
        }

        /// <summary>
        /// Repeats until Dispose clears _currentPlayer. In each round the carrier is asked to emit
        /// pending input through SendInputAction, and then the loop waits SEND_RATE on the
        /// simulation scheduler.
        /// </summary>
        private IEnumerator RunCoro()
        {
            while (_currentPlayer != null)
            {
                MultiplayerCarrier.instance.SendInput(SendInputAction);

                yield return _simulation.Scheduler.WaitSeconds(SEND_RATE);
            }
        }

        /// <summary>
        /// Passes move, ability and cancel inputs directly into the simulation under the given
        /// actor number. Messages of any other type are dropped.
        /// </summary>
        private void SendInputAction(byte actorNr, IMessage msg, int param, bool reliable)
        {
            if (msg is MoveInput)
                _simulation.GameMoveInput(actorNr, (MoveInput)msg);
            else if (msg is UseAbilityInput)
                _simulation.GameUseAbilityInput(actorNr, (UseAbilityInput)msg);
            else if (msg is CancelAbilityInput)
                _simulation.GameCancelAbilityInput(actorNr, (CancelAbilityInput)msg);
        }

        /// <summary>
        /// Fills the room with bots and then asks the host to start the match, giving up if the
        /// player leaves or the host does not answer within about 4 seconds. Bot actor numbers
        /// continue from nextActorNr. When occupiedUserIds is given, each bot's user id is moved up
        /// until it is unused.
        /// </summary>
        private IEnumerator JoinCoro(bool hasManiac, int nextActorNr, int alreadyJoinedSurvs, int alreadyJoinedManiacs, List<long> occupiedUserIds = null)
        {
            if (!_simulation.CheckRoom())
            {
                int actorNr = nextActorNr;
                var selectedChar = Profile.Inst.value.Characters.SelectedCharacter.value;
                bool isManiac = selectedChar.Role == Role.Maniac;
                int playerLvl = selectedChar.Level.value;

                string[] names = Usernames.Instance.names;

                // At most one maniac bot is added up front, and only if no maniac is present yet.
                if (alreadyJoinedManiacs > 0 && !hasManiac)
                {
                    hasManiac = true;
                    var botChar = Role.Maniac;
                    // The bot level stays within one level below the player's level and no higher
                    // than the level cap. For a player at level 5 with 10 levels, Range(4, 6)
                    // gives 4 or 5. For a player at level 10 it gives 9 or 10.
                    int botLvl = UnityEngine.Random.Range(Mathf.Max(1, playerLvl - 1), Mathf.Min(playerLvl + 1, Config.Inst.CharacterLevels.Count + 1));
                    var player = LobbyBot.CreateBot(botChar, botLvl, actorNr++, names.Random(), GetBotLevel(isManiac, true));
                    // actorNr was already incremented, so a bot seated as actor 2 gets the profile
                    // user id plus 3.
                    player.userId = Profile.Inst.value.UserId.value + actorNr;
                    if (occupiedUserIds != null)
                    {
                        while (occupiedUserIds.Contains(player.userId))
                        {
                            player.userId++;
                        }
                        occupiedUserIds.Add(player.userId);
                    }
                    
                    MultiplayerCarrier.instance.FillSlot(player);
                    _simulation.JoinRoom(player);
                }

                for (int i = 0; i < alreadyJoinedSurvs; i++)
                {
                    var botChar = Role.Survivor;
                    int botLvl = UnityEngine.Random.Range(Mathf.Max(1, playerLvl - 1), Mathf.Min(playerLvl + 1, Config.Inst.CharacterLevels.Count + 1));
                    var player = LobbyBot.CreateBot(botChar, botLvl, actorNr++, names.Random(), GetBotLevel(isManiac, false));
                    player.userId = Profile.Inst.value.UserId.value + actorNr;
                    if (occupiedUserIds != null)
                    {
                        while (occupiedUserIds.Contains(player.userId))
                        {
                            player.userId++;
                        }
                        occupiedUserIds.Add(player.userId);
                    }

                    MultiplayerCarrier.instance.FillSlot(player);
                    _simulation.JoinRoom(player);
                }

                // The local player joins after the initial bots.
                MultiplayerCarrier.instance.FillSlot(_currentPlayer);
                _simulation.JoinRoom(_currentPlayer);

                // Each remaining bot arrives after a random delay of 1.5 to 7 seconds until the
                // room check passes or the player leaves.
                while (!_isLobbyLeaveRequested && !_simulation.CheckRoom())
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 7f));
                    if (_joinCoro == null)
                        yield break;

                    Role botRole;
                    // When the next seat is actor 5, the bot's role is forced: a maniac if none
                    // has joined yet, otherwise a survivor.
                    if (actorNr==5)
                    {
                        if (hasManiac)
                            botRole = Role.Survivor;
                        else
                            botRole = Role.Maniac;
                    }
                    else
                        botRole = UnityEngine.Random.Range(0f, 3f) < 1 || hasManiac ? Role.Survivor : Role.Maniac;
                    int botLvl = UnityEngine.Random.Range(Mathf.Max(1, playerLvl - 1), Mathf.Min(playerLvl + 1, Config.Inst.CharacterLevels.Count + 1));
                    PlayerData bot = LobbyBot.CreateBot(botRole, botLvl, actorNr++, names.Random(), GetBotLevel(isManiac, botRole == Role.Maniac));
                    hasManiac = hasManiac || botRole == Role.Maniac;
                    bot.userId = Profile.Inst.value.UserId.value + actorNr;
                    if (occupiedUserIds != null)
                    {
                        while (occupiedUserIds.Contains(bot.userId))
                        {
                            bot.userId++;
                        }
                        occupiedUserIds.Add(bot.userId);
                    }

                    MultiplayerCarrier.instance.FillSlot(bot);
                    _simulation.JoinRoom(bot);
                }
            }

            var sb = new StringBuilder();
            var players = _simulation.GetPlayers();
            foreach (var player in players)
            {
                if (player.isBot)
                    sb.Append($"{player.username} ai: {player.aiLevel}; ");
            }

            Debug.Log(sb);

            // The leave flag is checked again before and after the 2-second pause, because
            // LeaveLobby can run during either wait.
            if (_isLobbyLeaveRequested == true)
                yield break;

            yield return new WaitForSeconds(2);

            if (_isLobbyLeaveRequested == true)
                yield break;

            // The back button is hidden once the match request is sent, so the lobby cannot be
            // left through it during the start.
            UILobby.instance.BtnBack.gameObject.SetActive(false);

            bool requestReceived = false;
            bool startSuccess = false;
            float timeout = 4;

            // Asks the host to start the match on the chosen map, mapping the local user id to the
            // selected character id. The callback records the host's answer in local flags.
            _gameHost.SendStartMatch(_map, new Dictionary<long, int> { { Profile.Inst.value.UserId.value, Profile.Inst.value.Characters.SelectedCharacter.value.Id } }, success =>
            {
                requestReceived = true;
                startSuccess = success;
            });

            // The timeout counts down by frame time only, checked at the end of each frame, and
            // gives the host about 4 seconds to answer.
            while (!requestReceived && timeout > 0 && !_isLobbyLeaveRequested)
            {
                yield return new WaitForEndOfFrame();
                if (requestReceived == false)
                    timeout -= Time.deltaTime;
            }

            if (_isLobbyLeaveRequested == true)
                yield break;
            
            // No answer, an expired timeout, or a refused start all close the lobby UI and leave
            // the lobby instead of starting the game.
            if (requestReceived == false || timeout <= 0 || startSuccess == false)
            {
                Debug.LogError("Timeout creating offline game");
                UILobby.instance.SetNull();
                UILobby.instance.gameObject.SetActive(false);
                LeaveLobby();
                yield break;
            }

            if (_joinCoro == null)
                yield break;

            StartGame();
        }

        /// <summary>
        /// Advances the simulation once per frame, but only between PlayerReady and Disconnect or
        /// the end of the timer.
        /// </summary>
        private void Update()
        {
            if (_simulation == null || _timerOn == false)
                return;

            _simulation.Tick();
        }
        
        /// <summary>
        /// Two survivors always get AI level 5. In every other case the level follows the local
        /// player's role, not the bot's: survivor settings when the player is a survivor and maniac
        /// settings otherwise. These come from the dynamic profile values when enabled and from the
        /// fixed offline values otherwise.
        /// </summary>
        private int GetBotLevel(bool isManiac, bool botIsManiac)
        {
            if (!isManiac && !botIsManiac)
                return 5;

            return Profile.Inst.value.IsDynamicBotLevel
                ? (!isManiac ? Profile.Inst.value.BotLevelSurvivor.value : Profile.Inst.value.BotLevelManiac.value)
                : (!isManiac ? Profile.Inst.value.OfflineBotLevelSurvivor : Profile.Inst.value.OfflineBotLevelManiac);
        }
        
        /// <summary>
        /// Counts up once per second from the value set by OnPause. Starting from 0, it reaches 10
        /// after ten waits, about 10 seconds, and then disconnects.
        /// </summary>
        private IEnumerator CountdownToDisconnect()
        {
            while (currentTimeToDisconnect != timeToDisconnect)
            {
                currentTimeToDisconnect += 1;
                yield return new WaitForSeconds(1);
            }
            Disconnect();
        }

        void OnPause()
        {
            currentTimeToDisconnect = 0;
            // Each pause resets the counter and starts a new countdown.
            coroutineCountdownToDisconnect = StartCoroutine(CountdownToDisconnect());
        }

        void OnUnpause()
        {
            // The handle is null when no pause has occurred yet.
            if(coroutineCountdownToDisconnect != null)
            {
                StopCoroutine(coroutineCountdownToDisconnect);
            }
        }

        void OnDestroy()
        {
            StateMachine.Instance.OnPause -= OnPause;
            StateMachine.Instance.OnUnpause -= OnUnpause;
        }
    }
}
