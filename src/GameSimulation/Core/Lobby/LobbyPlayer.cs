/*
 * Tracks one client's progress through the lobby as a state machine. A survivor waits 10 in the
 * ordinary queue, then 5 in the priority queue, and is then placed in or founds a priority group;
 * Leave removes it from wherever it is. Each state change calls into ILobby, and the countdown
 * runs on the lobby Timer's tick stream. Maniacs and bots get no timer and reach a group only
 * through JoinLobby.
 */
using System;
using GameCore.Data;
using GameCore.Tools;
using Google.Protobuf;

namespace GameSimulation.Core.Lobby
{
    public class LobbyPlayer : IDisposable
    {
        public readonly PlayerData Player;
        public LobbyGroup LobbyGroup { get; private set; }
        private StatePlayerLobby State;

        private ILobby lobby;
        private IDisposable _timerDisposable;
        
        public bool IsReady
        {
            // Being in a group is what LobbyGroup counts as ready.
            get { return State.Equals(StatePlayerLobby.WaitingInLobbyGroup); }
        }
        public bool IsLeave
        {
            get { return State.Equals(StatePlayerLobby.Leave); }
        }
        
        private float waitingTime = 0f;
        private float waitingTimeBeforeMovingToPriorityQueue = 10;
        private float waitingTimeBeforeCreatingGroup = 5f;

        public LobbyPlayer(ILobby lobby, PlayerData player)
        {
            Player = player;
            this.lobby = lobby;
            if (player.IsManiac || player.isBot)
                return;
            
            SwitchState(StatePlayerLobby.WaitingInQueue);

            _timerDisposable = lobby.Timer.tickStream.Listen(TimerTick, Priority.Normal);
        }

        /// <summary>
        /// State + 1 advances to the next StatePlayerLobby value, so that enum must keep the queue
        /// stages in sequence.
        /// </summary>
        private void TimerTick(float deltaTime)
        {
            if (waitingTime <= 0 || IsReady || IsLeave)
                return;
            
            waitingTime -= deltaTime;
            if (waitingTime <= 0)
                SwitchState(State + 1);
        }

        /// <summary>
        /// LobbyGroup is set before the state switch so the WaitingInLobbyGroup case sees a group
        /// and does not found a priority group.
        /// </summary>
        public void JoinLobby(LobbyGroup lobbyGroup)
        {
            LobbyGroup = lobbyGroup; 
            LobbyGroup.AddPlayer(this);
            SwitchState(StatePlayerLobby.WaitingInLobbyGroup);
        }

        public void Leave()
        {
            SwitchState(StatePlayerLobby.Leave);
        }
        
        private void SwitchState(StatePlayerLobby state)
        {
            // State is assigned before the switch because RemovePlayerFromQueues acts only when
            // IsLeave is already true.
            State = state;
            switch (State)
            {
                case StatePlayerLobby.WaitingInQueue:
                    waitingTime = waitingTimeBeforeMovingToPriorityQueue;
                    break;
                case StatePlayerLobby.WaitingInPriorityQueue:
                    waitingTime = waitingTimeBeforeCreatingGroup;
                    lobby.AddInQueueOfPriorityPlayers(this);
                    break;
                case StatePlayerLobby.WaitingInLobbyGroup:
                    // A zero wait stops TimerTick from counting for this player.
                    waitingTime = 0;
                    if (LobbyGroup == null)
                        lobby.AddInPriorityLobbyGroup(this);
                    break;
                case StatePlayerLobby.Leave:
                    if (LobbyGroup != null)
                        LobbyGroup.RemovePlayer(this);
                    lobby.RemovePlayerFromQueues(this);
                    break;
            }
        }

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
