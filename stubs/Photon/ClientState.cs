// Stand-in for PUN (Photon Unity Networking): the detailed state of the client (connectionStateDetailed).
public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    Joining,
    Joined,
    Leaving,
    Disconnected
}
