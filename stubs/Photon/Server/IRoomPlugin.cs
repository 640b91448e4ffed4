// Stand-in for the Photon server (a host program, not rebuilt): what the server asks of a room's plugin. The
// server creates the plugin that RoomOptions.Plugins names (a class of that name with a parameterless
// constructor, in any loaded assembly) when it creates the room, then tells it of each actor that joins or
// leaves, of each event an actor raises, and of the room's end.
public interface IRoomPlugin
{
    void OnCreate(IPluginHost room);

    void OnJoin(PluginActor actor);

    /// <summary>
    /// The actor left for good: it left, or stayed inactive longer than the room's PlayerTtl.
    /// </summary>
    void OnLeave(PluginActor actor);

    /// <summary>
    /// content: what the client passed to RaiseEvent (the bytes of a message, or null).
    /// </summary>
    void OnEvent(PluginActor actor, byte eventCode, object content);

    /// <summary>
    /// The room was empty for its EmptyRoomTtl and is gone.
    /// </summary>
    void OnClose();
}
