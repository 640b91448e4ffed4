/*
 * Declares lobby operations for queueing players in normal or priority queues and priority groups,
 * removing players or groups, and joining, acknowledging and starting a group, alongside a timer.
 */
using GameCore.Tools;

namespace GameSimulation.Core.Lobby {
    public interface ILobby
    {
        GameTimer Timer { get; }
        void AddInQueueOfPriorityPlayers(LobbyPlayer lobbyPlayer);
        void AddInPriorityLobbyGroup(LobbyPlayer lobbyPlayer);
        void RemovePlayerFromQueues(LobbyPlayer lobbyPlayer);
        void JoinPlayersToRoom(LobbyGroup lobbyGroup);
        void StartGame(LobbyGroup lobbyGroup);
        void AcknowledgePlayers(LobbyGroup lobbyGroup);
        void RemoveGroupFromQueue(long lobbyGroupId, bool groupIsPriority);
    }
}
