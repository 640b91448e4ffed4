namespace GameCore.Net.Rest
{
    /// <summary>
    /// The backend a RestClient talks to (set in RestClientCarrier's inspector). PhotonMultiplayer picks its
    /// master server by it too.
    /// </summary>
    public enum Environment
    {
        Production,
        Development
    }
}
