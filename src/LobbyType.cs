/// <summary>
/// Types of lobbies define how matchmaking is used and if they come with a query-able game list.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>
    /// Always in "default" lobby. Room list unavailable.
    /// Usually joining random rooms from "default" lobby.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Stores rooms with attributes to use SQL queries when matchmaking.
    /// </summary>
    SqlLobby = 2,

    /// <summary>
    /// Room list from this lobby is available to query.
    /// </summary>
    AsyncRandomLobby = 3
}
