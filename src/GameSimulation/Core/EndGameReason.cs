/*
 * Names why a game ended; PlayerLeft is the zero default value.
 */
namespace GameSimulation.Core {
    public enum EndGameReason {
        PlayerLeft = 0,
        Escaped,
        Dead,
        ManiacLeft,
        NoAliveSurvivors,
    }
}
