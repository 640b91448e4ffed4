/// <summary>This Enum is used to signal the current state of the connection (low level, not the overall multiplayer logic).</summary>
/// \ingroup publicApi
public enum ConnectionState
{
    /// <summary>The client is neither connected or trying to do that. Some operations can't be called.</summary>
    Disconnected,

    /// <summary>Client is trying to reach the server. PhotonNetwork.Connect was called.</summary>
    Connecting,

    /// <summary>Client is connected to the server.</summary>
    Connected,

    /// <summary>Client is disconnecting from the server.</summary>
    Disconnecting,

    /// <summary>Used internally after the PUN loading screen was opened and left. This is an initialization phase, making sure all scripts are loaded.</summary>
    InitializingApplication,
}
