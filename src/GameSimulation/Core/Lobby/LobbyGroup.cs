/*
 * Holds one forming match: its members, its maniac, a level range that widens while it waits, and
 * countdowns driven by the lobby Timer's tick stream. On ticks it reports roster changes to the
 * lobby every 0.5 and widens the range by one level each side every 3 of waiting. When the wait
 * runs out it asks the lobby to fill or dissolve it. After the lobby sets IsStartGame it counts 2
 * more and calls StartGame, and from then on the tick handler does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace GameSimulation.Core.Lobby
{
    public class LobbyGroup : IDisposable
    {
        /// <summary>
        /// This is the founder's userId and serves as the group's key in the lobby tables.
        /// </summary>
        public long Id { get; private set; }
        
        public List<LobbyPlayer> Players  { get; private set; }
        public LobbyPlayer Maniac  { get; private set; }
        
        public int BaseParameterForSearch  { get; private set; }
        public UniRx.Tuple<int, int> RangeOfParameterForSearch  { get; private set; }
        
        /// <summary>
        /// True when a survivor founded the group. Such groups wait 5 instead of 10 and take
        /// players only from the priority queue.
        /// </summary>
        public bool GroupIsPriority { get; private set; }

        private const float timeBeforeExpandSearchRange = 3;
        private const int startingRangeExpansion = 1;
        private const int rangeExpansion = 1;
        
        
        public bool IsFilled
        {
            get { return GroupIsFilled(); }
        }

        /// <summary>
        /// The lobby sets this when the group leaves matchmaking; it starts the countdown to
        /// StartGame.
        /// </summary>
        public bool IsStartGame = false;
        
        private ILobby lobby;
        private IDisposable _timerDisposable;
        
        private float waitingTime = 10f;
        private float waitingTimeBeforeStartForPriorityGroup = 5f;
        private float currentTimeBeforeExpandSearchRange = 0f;
        
        private const float timeToSendMessages = 0.5f;
        private float currentTimeToSendMessages = 0f;
        private bool countOfPlayersHasChanged = false;

        private const float timeToStartGame = 2f;
        private float currentTimeToStartGame = 0f;
        
        private bool _roomCreated;

        /// <summary>
        /// The founder joins before the range is widened and the timer subscribed. The range starts
        /// at the founder's level and is widened once at once, so level 1 gives (0, 2), clamped to
        /// (1, 2).
        /// </summary>
        public LobbyGroup(ILobby lobby, LobbyPlayer lobbyPlayer)
        {
            Players = new List<LobbyPlayer>();
            
            this.lobby = lobby;
            
            Id = lobbyPlayer.Player.userId;
            GroupIsPriority = !lobbyPlayer.Player.IsManiac;
            
            BaseParameterForSearch = lobbyPlayer.Player.level;
            RangeOfParameterForSearch = UniRx.Tuple.Create(BaseParameterForSearch, BaseParameterForSearch);

            lobbyPlayer.JoinLobby(this);

            if (GroupIsPriority)
                waitingTime = waitingTimeBeforeStartForPriorityGroup;
            SetRangeOfParameterForSearch(true);

            _timerDisposable = lobby.Timer.tickStream.Listen(TimerTick, Priority.Normal);
        }

        private void TimerTick(float deltaTime)
        {
            if (_roomCreated)
                return;

            currentTimeToSendMessages += deltaTime;
            if (currentTimeToSendMessages >= timeToSendMessages)
            {
                currentTimeToSendMessages = 0;
                SendMessages();
            }
            
            if (IsStartGame)
            {
                currentTimeToStartGame += deltaTime;
                if (currentTimeToStartGame >= timeToStartGame)
                {
                    currentTimeToStartGame = 0;
                    lobby.StartGame(this);
                    _roomCreated = true;
                }
            }
            
            // The wait pauses while the group is full and stops once it has expired; a player
            // leaving a full group resumes it.
            if (waitingTime <= 0 || IsFilled)
                return;
                
            waitingTime -= deltaTime;
            currentTimeBeforeExpandSearchRange += deltaTime;
            if (currentTimeBeforeExpandSearchRange >= timeBeforeExpandSearchRange)
            {
                currentTimeBeforeExpandSearchRange = 0;
                SetRangeOfParameterForSearch();
            }
                
            // Expiry hands the group to JoinPlayersToRoom, which tops it up with bots or dissolves
            // it.
            if (waitingTime <= 0)
                lobby.JoinPlayersToRoom(this);
        }

        private void SendMessages()
        {
            if (countOfPlayersHasChanged)
            {
                countOfPlayersHasChanged = false;
                lobby.AcknowledgePlayers(this);
            }
        }

        /// <summary>
        /// Both branches widen the range by one level on each side. Bounds are clamped to 1–30, so
        /// a range that has reached (1, 30) no longer changes.
        /// </summary>
        private void SetRangeOfParameterForSearch(bool isInitialization = false)
        {
            int baseLvl, maxLvl;
            if (!isInitialization)
            {
                baseLvl = RangeOfParameterForSearch.Item1 - 1;
                maxLvl = RangeOfParameterForSearch.Item2 + 1;
            }
            else
            {
                baseLvl = RangeOfParameterForSearch.Item1 - 1;
                maxLvl = RangeOfParameterForSearch.Item2 + 1;
            }
            RangeOfParameterForSearch = UniRx.Tuple.Create(Mathf.Clamp(baseLvl, 1, 30), Mathf.Clamp(maxLvl, 1, 30));
        }
        
        /// <summary>
        /// A group counts as full when a maniac is present and exactly five members are all ready.
        /// </summary>
        private bool GroupIsFilled()
        {
            return Maniac != null && 
                   Players.Count() == 5 && 
                   Players.All(s => s.IsReady);
        }
        
        
        /// <summary>
        /// A maniac takes the Maniac slot, and the Contains check keeps a member from being listed
        /// twice.
        /// </summary>
        public void AddPlayer(LobbyPlayer lobbyPlayer)
        {
            countOfPlayersHasChanged = true;
            if (lobbyPlayer.Player.IsManiac)
                Maniac = lobbyPlayer;
            if (!Players.Contains(lobbyPlayer))
                Players.Add(lobbyPlayer);
        }
        /// <summary>
        /// When the last member leaves, the group asks the lobby to drop it from its queue.
        /// </summary>
        public void RemovePlayer(LobbyPlayer lobbyPlayer)
        {
            countOfPlayersHasChanged = true;
            if (lobbyPlayer.Player.IsManiac)
                Maniac = null;
            Players.Remove(lobbyPlayer);
            if (!Players.Any())
                lobby.RemoveGroupFromQueue(Id, GroupIsPriority);
        }


        /// <summary>
        /// Ends the tick subscription; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_timerDisposable != null)
            {
                _timerDisposable.Dispose();
                _timerDisposable = null;
            }
        }
    }
}
