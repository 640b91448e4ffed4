namespace GameSimulation.Core.Lobby {
    /// <summary>
    /// The codes of the events the lobby sends to its players, as PhotonMultiplayer reads them.
    /// </summary>
    public enum GameOperationCode : byte
    {
        UpdateRoom = 1,
        Join = 2,
        Leaved = 3,
        ServerCustomMessage = 150
    }
}
