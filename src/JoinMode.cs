/// <summary>This is the modifier sent with operation Join.</summary>
public enum JoinMode : byte
{
    /// <summary>
    /// This is the default code that joins a Player to a Room (if found) and if not raises an error.
    /// </summary>
    Default = 0,

    /// <summary>
    /// This will create a Room if the specified name is not in use (yet).
    /// </summary>
    /// <remarks>
    /// There are more options for the createOptions parameter of OpJoinRoom.
    /// When creating a room, you can define a maximum Player count, custom Room properties and more.
    /// </remarks>
    CreateIfNotExists = 1,

    /// <summary>
    /// Joins a room or rejoins it if the player was in it before.
    /// </summary>
    JoinOrRejoin = 2,

    /// <summary>
    /// Only rejoins a room the player was in before.
    /// </summary>
    RejoinOnly = 3,
}
