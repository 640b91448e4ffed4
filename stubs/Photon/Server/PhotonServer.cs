// Stand-in for the Photon server (a host program, not rebuilt), running in the same process as its clients
// (PhotonNetwork, or a test's actors): rooms by name, each with the plugin its RoomOptions name, actors that
// join, leave, stay inactive for the room's PlayerTtl and rejoin, and events from an actor to the room's plugin.
// An empty room goes after its EmptyRoomTtl. The plugins are called on the caller's thread (their timers on the
// server's thread), never under the server's lock. The plugins' timers run on the server's clock (ServerClock),
// which a host may drive itself (ClockByHost, RunTimers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ExitGames.Client.Photon;

public static class PhotonServer
{
    // Photon's error codes of a failed join.
    public const short JoinFailedFoundActiveJoiner = 32746;
    public const short JoinFailedWithRejoinerNotFound = 32748;
    public const short JoinFailedFoundInactiveJoiner = 32749;
    public const short PluginMismatch = 32751;
    public const short PluginReportedError = 32752;
    public const short GameDoesNotExist = 32758;

    internal static readonly object Sync = new object();
    static readonly Dictionary<string, ServerRoom> _rooms = new Dictionary<string, ServerRoom>();

    /// <summary>
    /// Joins the room, creating it with its plugin if there is none of that name. Returns 0 or the error code;
    /// receive gets the events sent to the actor: (actor, event code, content, sender).
    /// </summary>
    public static short JoinOrCreateRoom(string roomName, RoomOptions options, string nickName, Hashtable properties,
        Action<PluginActor, byte, object, int> receive, out PluginActor actor)
    {
        actor = null;
        ServerRoom room;
        lock (Sync)
        {
            if (!_rooms.TryGetValue(roomName, out room))
            {
                var plugin = CreatePlugin(options);
                if (plugin == null)
                    return PluginMismatch;
                room = new ServerRoom(roomName, options, plugin);
                if (!Call(room, () => plugin.OnCreate(room)))
                    return PluginReportedError;
                _rooms[roomName] = room;
            }
            var same = FindByNickName(room, nickName);
            if (same != null)
                return same.IsActive ? JoinFailedFoundActiveJoiner : JoinFailedFoundInactiveJoiner;
            actor = room.AddActor(nickName, properties, receive);
        }
        var joined = actor;
        Call(room, () => room.Plugin.OnJoin(joined));
        return 0;
    }

    /// <summary>
    /// Takes back the inactive actor of the same nickname.
    /// </summary>
    public static short ReJoinRoom(string roomName, string nickName, Action<PluginActor, byte, object, int> receive, out PluginActor actor)
    {
        actor = null;
        ServerRoom room;
        lock (Sync)
        {
            if (!_rooms.TryGetValue(roomName, out room))
                return GameDoesNotExist;
            var same = FindByNickName(room, nickName);
            if (same == null)
                return JoinFailedWithRejoinerNotFound;
            if (same.IsActive)
                return JoinFailedFoundActiveJoiner;
            same.IsActive = true;
            same.Receive = receive;
            actor = same;
        }
        var rejoined = actor;
        Call(room, () => room.Plugin.OnJoin(rejoined));
        return 0;
    }

    /// <summary>
    /// Passes the event to the plugin of the actor's room.
    /// </summary>
    public static void RaiseEvent(PluginActor actor, byte eventCode, object content)
    {
        ServerRoom room;
        lock (Sync)
        {
            room = actor.Room;
            if (room == null || !actor.IsActive)
                return;
        }
        Call(room, () => room.Plugin.OnEvent(actor, eventCode, content));
    }

    public static void SetProperties(PluginActor actor, Hashtable properties)
    {
        lock (Sync)
            actor.Properties = new Hashtable(properties);
    }

    /// <summary>
    /// The actor leaves for good, or (becomeInactive, in a room with a PlayerTtl) stays inactive until it
    /// rejoins or its PlayerTtl runs out.
    /// </summary>
    public static void LeaveRoom(PluginActor actor, bool becomeInactive)
    {
        lock (Sync)
        {
            var room = actor.Room;
            if (room == null || !actor.IsActive)
                return;
            if (becomeInactive && room.Options.PlayerTtl != 0)
            {
                actor.IsActive = false;
                if (room.Options.PlayerTtl > 0)
                    After(room.Options.PlayerTtl, () => Expire(actor));
                return;
            }
        }
        Remove(actor);
    }

    /// <summary>
    /// While set, the server's clock stands still and the timers made from then on fire only in RunTimers.
    /// </summary>
    public static bool ClockByHost
    {
        get { return ServerClock.ByHost; }
        set { ServerClock.ByHost = value; }
    }

    /// <summary>
    /// Moves the server's clock on by the milliseconds (ClockByHost), running the plugins' timers that come due
    /// on the way, on the caller's thread.
    /// </summary>
    public static void RunTimers(int milliseconds)
    {
        ServerClock.Run(milliseconds);
    }

    /// <summary>
    /// The plugin of the room, or null if there is no room of that name.
    /// </summary>
    public static IRoomPlugin FindPlugin(string roomName)
    {
        lock (Sync)
        {
            ServerRoom room;
            return _rooms.TryGetValue(roomName, out room) ? room.Plugin : null;
        }
    }

    public static string ErrorMessage(short code)
    {
        switch (code)
        {
            case JoinFailedFoundActiveJoiner: return "The user is already in the room.";
            case JoinFailedWithRejoinerNotFound: return "No inactive actor of the user to rejoin.";
            case JoinFailedFoundInactiveJoiner: return "The user is inactive in the room: rejoin.";
            case PluginMismatch: return "The room's plugin was not found.";
            case PluginReportedError: return "The room's plugin failed.";
            case GameDoesNotExist: return "The room does not exist.";
        }
        return string.Empty;
    }

    static void Expire(PluginActor actor)
    {
        lock (Sync)
        {
            if (actor.IsActive || actor.Room == null)
                return;
        }
        Remove(actor);
    }

    static void Remove(PluginActor actor)
    {
        ServerRoom room;
        lock (Sync)
        {
            room = actor.Room;
            if (room == null)
                return;
            room.ActorList.Remove(actor);
            actor.Room = null;
            actor.IsActive = false;
            if (room.ActorList.Count == 0)
                After(room.Options.EmptyRoomTtl, () => Close(room));
        }
        Call(room, () => room.Plugin.OnLeave(actor));
    }

    static void Close(ServerRoom room)
    {
        lock (Sync)
        {
            ServerRoom current;
            if (room.ActorList.Count > 0 || !_rooms.TryGetValue(room.RoomName, out current) || current != room)
                return;
            _rooms.Remove(room.RoomName);
        }
        Call(room, () => room.Plugin.OnClose());
    }

    /// <summary>
    /// Runs the action once the server's clock has moved on by the milliseconds.
    /// </summary>
    static void After(int milliseconds, Action action)
    {
        if (ServerClock.ByHost)
            ServerClock.CreateTimer(action, milliseconds, 0);
        else
            Task.Delay(Math.Max(0, milliseconds)).ContinueWith(done => action());
    }

    /// <summary>
    /// A plugin's failure is logged and stays on the server, as Photon's does.
    /// </summary>
    static bool Call(ServerRoom room, Action call)
    {
        try
        {
            call();
            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Photon server: the plugin of room " + room.RoomName + " failed: " + e);
            return false;
        }
    }

    static PluginActor FindByNickName(ServerRoom room, string nickName)
    {
        if (string.IsNullOrEmpty(nickName))
            return null;
        return room.ActorList.FirstOrDefault(actor => actor.NickName == nickName);
    }

    /// <summary>
    /// The plugin is the class of the room's plugin name (IRoomPlugin, parameterless constructor) in the
    /// loaded assemblies.
    /// </summary>
    static IRoomPlugin CreatePlugin(RoomOptions options)
    {
        var name = options != null && options.Plugins != null ? options.Plugins.FirstOrDefault() : null;
        if (string.IsNullOrEmpty(name))
            return null;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }
            var pluginType = types.FirstOrDefault(type => type.Name == name && !type.IsAbstract && typeof(IRoomPlugin).IsAssignableFrom(type));
            if (pluginType != null)
                return (IRoomPlugin) Activator.CreateInstance(pluginType);
        }
        return null;
    }
}
