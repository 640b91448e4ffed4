/// <summary>
/// Internal, so only this assembly can use it; values follow declaration order.
/// </summary>
internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}
