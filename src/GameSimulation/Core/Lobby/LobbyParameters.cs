/*
 * Gathers fixed lobby settings as constants, plus two mutable static values for the ping limit and
 * monitoring interval.
 */
namespace GameSimulation.Core.Lobby
{
    public static class LobbyParameters
    {
        public const float WaitingTime = 120.0f;
        public const float TimeBeforeExpandSearchRange = 5.0f;
        public const int StartingRangeExpansion = 1;
        public const int RangeExpansion = 1;
        public const int MaxOfRangeExpansion = 3;
        public const float TimeToSendMessages = 0.5f;
        public const float TimeToStartGame = 2.0f;
        public const int CapasityOfPingsLinkedList = 5;
        public const int MaxCountOfExceeding = 5;
        //in ms
        public static int MaxAveragePing = 300;
        //in s
        public static int TimeToPingMonitoring = 2;
    }
}
