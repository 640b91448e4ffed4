/// <summary>Defines the target group for PUN's RPCs.</summary>
/// \ingroup publicApi
public enum ReceiverGroup : byte
{
    /// <summary>RPCs are sent to all players in a room but not to your own client.</summary>
    Others = 0,

    /// <summary>RPCs are sent to everyone in a room, including your own client.</summary>
    All = 1,

    /// <summary>RPCs are sent only to the Master Client. At the time of the call.</summary>
    MasterClient = 2
}
