// Stand-in for the Photon server (a host program, not rebuilt): what a plugin may ask of its room.
using System;
using System.Collections.Generic;

public interface IPluginHost
{
    string RoomName { get; }

    /// <summary>
    /// The actors of the room, the inactive ones included.
    /// </summary>
    IList<PluginActor> Actors { get; }

    /// <summary>
    /// Sends an event from the server (sender 0) to the active actors among the given numbers.
    /// </summary>
    void SendEvent(IEnumerable<int> actorNrs, byte eventCode, object content);

    /// <summary>
    /// Milliseconds on the server's clock, the clock its timers run on.
    /// </summary>
    long ServerTime { get; }

    /// <summary>
    /// Calls back after dueTimeMs, then every intervalMs (once if intervalMs is 0), until StopTimer.
    /// </summary>
    object CreateTimer(Action callback, int dueTimeMs, int intervalMs);

    void StopTimer(object timer);
}
