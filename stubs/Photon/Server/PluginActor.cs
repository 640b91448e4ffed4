// Stand-in for the Photon server (a host program, not rebuilt): an actor (a client's place) in a room, as the
// server and the room's plugin see it.
using System;
using ExitGames.Client.Photon;

public class PluginActor
{
    public int ActorNr { get; private set; }

    public string NickName { get; private set; }

    /// <summary>
    /// The player's custom properties, as they came with the join and later updates.
    /// </summary>
    public Hashtable Properties { get; internal set; }

    /// <summary>
    /// False while the client is away (disconnected) and may still rejoin.
    /// </summary>
    public bool IsActive { get; internal set; }

    internal ServerRoom Room;
    internal Action<PluginActor, byte, object, int> Receive;

    internal PluginActor(ServerRoom room, int actorNr, string nickName, Hashtable properties, Action<PluginActor, byte, object, int> receive)
    {
        Room = room;
        ActorNr = actorNr;
        NickName = nickName ?? string.Empty;
        Properties = properties ?? new Hashtable();
        Receive = receive;
        IsActive = true;
    }
}
