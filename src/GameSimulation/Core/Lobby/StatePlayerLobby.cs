/*
 * Names a lobby player's place: normal queue, priority queue, group, or left.
 */
namespace GameSimulation.Core.Lobby {
    public enum StatePlayerLobby
    {
        WaitingInQueue,
        WaitingInPriorityQueue,
        WaitingInLobbyGroup,
        Leave
    }
}
