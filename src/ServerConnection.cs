/// <summary>
/// Values follow declaration order; MasterServer is zero and is the default value.
/// </summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}
