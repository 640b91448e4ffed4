// Stand-in for the Photon server (a host program, not rebuilt): a room with its actors and its plugin. Its
// state is guarded by PhotonServer's lock; events to actors are handed over outside it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

internal class ServerRoom : IPluginHost
{
    readonly List<PluginActor> _actors = new List<PluginActor>();
    int _lastActorNr;

    public string RoomName { get; private set; }
    public RoomOptions Options { get; private set; }
    public IRoomPlugin Plugin { get; private set; }

    public ServerRoom(string name, RoomOptions options, IRoomPlugin plugin)
    {
        RoomName = name;
        Options = options;
        Plugin = plugin;
    }

    public IList<PluginActor> Actors
    {
        get
        {
            lock (PhotonServer.Sync)
                return _actors.ToList();
        }
    }

    internal List<PluginActor> ActorList
    {
        get { return _actors; }
    }

    internal PluginActor AddActor(string nickName, Hashtable properties, Action<PluginActor, byte, object, int> receive)
    {
        var actor = new PluginActor(this, ++_lastActorNr, nickName, properties, receive);
        _actors.Add(actor);
        return actor;
    }

    public void SendEvent(IEnumerable<int> actorNrs, byte eventCode, object content)
    {
        List<PluginActor> targets;
        lock (PhotonServer.Sync)
        {
            var numbers = new HashSet<int>(actorNrs);
            targets = _actors.Where(actor => actor.IsActive && numbers.Contains(actor.ActorNr)).ToList();
        }
        foreach (var actor in targets)
            actor.Receive(actor, eventCode, content, 0);
    }

    public long ServerTime
    {
        get { return ServerClock.Now; }
    }

    public object CreateTimer(Action callback, int dueTimeMs, int intervalMs)
    {
        return ServerClock.CreateTimer(callback, dueTimeMs, intervalMs);
    }

    public void StopTimer(object timer)
    {
        ServerClock.StopTimer(timer);
    }
}
