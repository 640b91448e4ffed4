// Stand-in for PUN (Photon Unity Networking), as the project customised it: the behaviour that services the
// connection from the Unity loop. Each frame it takes what the in-process server sent to this client (events
// and answers to joins, queued from any thread) and hands it on, unless PhotonNetwork.isMessageQueueRunning is
// off; BeforeSendStream fires sendRate times a second, before the client's outgoing data would be sent. A paused
// app services no connection: the server drops it, and the app finds itself disconnected when it comes back.
// The connection ends with the app (the handler's end).
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
    static PhotonHandler _sp;

    static readonly ConcurrentQueue<Action> _incoming = new ConcurrentQueue<Action>();

    public EmptyStream BeforeSendStream = new EmptyStream();

    float _sinceSend;

    public static PhotonHandler SP
    {
        get
        {
            if (_sp == null)
            {
                var go = new GameObject("PhotonMono");
                DontDestroyOnLoad(go);
                _sp = go.AddComponent<PhotonHandler>();
            }
            return _sp;
        }
    }

    internal static void Enqueue(Action received)
    {
        _incoming.Enqueue(received);
    }

    internal static void Clear()
    {
        Action dropped;
        while (_incoming.TryDequeue(out dropped))
        {
        }
    }

    void Update()
    {
        // What a handler enqueues (an answer to a join made in a callback) waits for the next frame.
        int count = _incoming.Count;
        for (int i = 0; i < count && PhotonNetwork.isMessageQueueRunning; i++)
        {
            Action received;
            if (!_incoming.TryDequeue(out received))
                break;
            received();
        }

        if (!PhotonNetwork.inRoom || PhotonNetwork.sendRate <= 0)
            return;
        _sinceSend += Time.deltaTime;
        float interval = 1f / PhotonNetwork.sendRate;
        if (_sinceSend < interval)
            return;
        _sinceSend %= interval;
        BeforeSendStream.Send();
    }

    void OnApplicationPause(bool pause)
    {
        // In a room the actor stays inactive for the room's PlayerTtl, so the app may rejoin.
        if (pause && PhotonNetwork.connected)
            PhotonNetwork.Disconnect();
    }

    void OnDestroy()
    {
        // The connection lives with the app.
        if (_sp == this)
        {
            _sp = null;
            PhotonNetwork.Disconnect();
        }
    }
}
