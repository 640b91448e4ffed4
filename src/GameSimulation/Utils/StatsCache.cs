namespace GameSimulation.Utils
{
    /// <summary>
    /// The lobby's counts that the host reports (Lobby.FillStats).
    /// </summary>
    public class StatsCache
    {
        public int maniacsInLobby;
        public int survivorsInLobby;
    }
}
