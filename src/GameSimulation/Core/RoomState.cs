/*
 * Names a room's stages: awaiting joins, awaiting readiness, ready, started.
 */
namespace GameSimulation.Core {
    public enum RoomState {
        WaitingForJoin,
        WaitingForReady,
        Ready,
        Started
    }
}
