// Stand-in for PUN (Photon Unity Networking): the client API. It talks to the in-process Photon server
// (PhotonServer): the address, port and app id are taken as settings and no socket is opened. What the server
// answers (connected, joined, join failed, events) reaches the game through PhotonHandler, in the Unity loop.
using System;
using UnityEngine;

public static class PhotonNetwork
{
    static PluginActor _actor;
    static ClientState _state = ClientState.PeerCreated;
    static PhotonPlayer _player = new PhotonPlayer();

    public static PhotonPlayer player
    {
        get { return _player; }
    }

    public static RoomInfo room { get; private set; }

    public static bool inRoom
    {
        get { return room != null; }
    }

    public static bool connected
    {
        get { return _state == ClientState.ConnectedToMaster || _state == ClientState.Joining || _state == ClientState.Joined || _state == ClientState.Leaving; }
    }

    public static bool connecting
    {
        get { return _state == ClientState.ConnectingToMasterserver; }
    }

    public static ClientState connectionStateDetailed
    {
        get { return _state; }
    }

    public static int sendRate { get; set; }

    public static int sendRateOnSerialize { get; set; }

    public static bool isMessageQueueRunning { get; set; } = true;

    /// <summary>
    /// Called for each event of the room: (event code, content, sender actor; 0 for the server's plugin).
    /// </summary>
    public static Action<byte, object, int> OnEventCall;

    /// <summary>
    /// The round trip to the in-process server, in milliseconds.
    /// </summary>
    public static int GetPing()
    {
        return 0;
    }

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
    {
        if (_state != ClientState.PeerCreated && _state != ClientState.Disconnected)
            return false;
        _state = ClientState.ConnectingToMasterserver;
        PhotonHandler.Enqueue(() =>
        {
            _state = ClientState.ConnectedToMaster;
            Callback(b => b.OnConnectedToMaster());
        });
        Debug.Log("Photon: connecting to " + masterServerAddress + ":" + port + " (in-process server)");
        return PhotonHandler.SP != null;
    }

    /// <summary>
    /// Connects with the settings of the last ConnectToMaster (the in-process server).
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return ConnectToMaster("in-process", 0, string.Empty, gameVersion);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (_state != ClientState.ConnectedToMaster)
            return false;
        PluginActor actor;
        short error = PhotonServer.JoinOrCreateRoom(roomName, roomOptions, player.NickName, new ExitGames.Client.Photon.Hashtable(player.CustomProperties), Receive, out actor);
        AnswerJoin(roomName, actor, error);
        return true;
    }

    public static bool ReJoinRoom(string roomName)
    {
        if (_state != ClientState.ConnectedToMaster)
            return false;
        PluginActor actor;
        short error = PhotonServer.ReJoinRoom(roomName, player.NickName, Receive, out actor);
        AnswerJoin(roomName, actor, error);
        return true;
    }

    static void AnswerJoin(string roomName, PluginActor actor, short error)
    {
        _state = ClientState.Joining;
        _actor = actor;
        PhotonHandler.Enqueue(() =>
        {
            if (_state != ClientState.Joining)
                return;
            if (error != 0)
            {
                _state = ClientState.ConnectedToMaster;
                Callback(b => b.OnPhotonJoinRoomFailed(new object[] { error, PhotonServer.ErrorMessage(error) }));
                return;
            }
            _state = ClientState.Joined;
            player.ID = actor.ActorNr;
            room = new RoomInfo(roomName);
            Callback(b => b.OnJoinedRoom());
        });
    }

    /// <summary>
    /// Leaves the room (for good, or inactive for the room's PlayerTtl) and returns to the master server.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (_actor == null)
            return false;
        PhotonServer.LeaveRoom(_actor, becomeInactive);
        _actor = null;
        room = null;
        _state = ClientState.Leaving;
        PhotonHandler.Enqueue(() =>
        {
            if (_state != ClientState.Leaving)
                return;
            _state = ClientState.ConnectedToMaster;
            Callback(b => b.OnConnectedToMaster());
        });
        return true;
    }

    /// <summary>
    /// Drops the connection; in a room the actor stays inactive for the room's PlayerTtl.
    /// </summary>
    public static void Disconnect()
    {
        if (_actor != null)
            PhotonServer.LeaveRoom(_actor, true);
        _actor = null;
        room = null;
        _state = ClientState.Disconnected;
        PhotonHandler.Clear();
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (_actor == null || _state != ClientState.Joined)
            return false;
        PhotonServer.RaiseEvent(_actor, eventCode, eventContent);
        return true;
    }

    internal static void PushProperties()
    {
        if (_actor != null)
            PhotonServer.SetProperties(_actor, player.CustomProperties);
    }

    static void Receive(PluginActor actor, byte eventCode, object content, int senderId)
    {
        PhotonHandler.Enqueue(() =>
        {
            // Events still queued for a room the client has left are dropped.
            if (actor != _actor || OnEventCall == null)
                return;
            OnEventCall(eventCode, content, senderId);
        });
    }

    static void Callback(Action<Photon.PunBehaviour> call)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            call(behaviour);
    }
}
