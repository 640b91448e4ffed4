// Stand-in for the Photon server (a host program, not rebuilt): the server's clock and the timers it runs for
// the room plugins. The clock runs in real time, unless the host drives it (PhotonServer.ClockByHost): then it
// stands still and moves, with the timers due on the way, only when the host runs it (PhotonServer.RunTimers),
// which waits for them. The timers run on the server's thread, one for the whole server: the server is a
// process of its own, so its plugins see none of the thread statics that the client sets on its thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

internal static class ServerClock
{
    sealed class HostTimer
    {
        public Action Callback;
        public long Due;
        public int Interval;
    }

    static readonly object _sync = new object();
    static readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    static readonly List<HostTimer> _hostTimers = new List<HostTimer>();
    static readonly BlockingCollection<Action> _serverThread = new BlockingCollection<Action>();
    static long _offset;
    static long _hostNow;
    static bool _byHost;

    static ServerClock()
    {
        new Thread(() =>
        {
            foreach (var work in _serverThread.GetConsumingEnumerable())
                work();
        }) { IsBackground = true, Name = "Photon server" }.Start();
    }

    public static long Now
    {
        get
        {
            lock (_sync)
                return _byHost ? _hostNow : _stopwatch.ElapsedMilliseconds + _offset;
        }
    }

    /// <summary>
    /// The clock goes on from where it is when the host takes it over or gives it back. Timers keep the way
    /// they were made.
    /// </summary>
    public static bool ByHost
    {
        get
        {
            lock (_sync)
                return _byHost;
        }
        set
        {
            lock (_sync)
            {
                if (_byHost == value)
                    return;
                if (value)
                    _hostNow = _stopwatch.ElapsedMilliseconds + _offset;
                else
                    _offset = _hostNow - _stopwatch.ElapsedMilliseconds;
                _byHost = value;
            }
        }
    }

    /// <summary>
    /// Calls back after dueTime ms, then every interval ms (once if interval is 0 or less).
    /// </summary>
    public static object CreateTimer(Action callback, int dueTime, int interval)
    {
        lock (_sync)
        {
            if (_byHost)
            {
                var timer = new HostTimer { Callback = callback, Due = _hostNow + Math.Max(0, dueTime), Interval = interval };
                _hostTimers.Add(timer);
                return timer;
            }
        }
        return new Timer(state => OnServerThread(callback), null, Math.Max(0, dueTime), interval > 0 ? interval : Timeout.Infinite);
    }

    /// <summary>
    /// Runs the timer's callback on the server's thread and waits for it; its failure is the caller's.
    /// </summary>
    static void OnServerThread(Action callback)
    {
        Exception failure = null;
        using (var done = new ManualResetEventSlim())
        {
            _serverThread.Add(() =>
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                done.Set();
            });
            done.Wait();
        }
        if (failure != null)
            ExceptionDispatchInfo.Capture(failure).Throw();
    }

    public static void StopTimer(object timer)
    {
        var threadTimer = timer as Timer;
        if (threadTimer != null)
        {
            threadTimer.Dispose();
            return;
        }
        lock (_sync)
        {
            _hostTimers.Remove((HostTimer) timer);
        }
    }

    /// <summary>
    /// Moves the host's clock on by the milliseconds, calling each timer as the clock reaches its time, in
    /// time order.
    /// </summary>
    public static void Run(int milliseconds)
    {
        long end;
        lock (_sync)
        {
            if (!_byHost)
                throw new InvalidOperationException("The server's clock runs by itself: set PhotonServer.ClockByHost first.");
            end = _hostNow + milliseconds;
        }
        while (true)
        {
            HostTimer next;
            lock (_sync)
            {
                next = _hostTimers.Where(timer => timer.Due <= end).OrderBy(timer => timer.Due).FirstOrDefault();
                if (next == null)
                {
                    _hostNow = end;
                    return;
                }
                _hostNow = Math.Max(_hostNow, next.Due);
                if (next.Interval > 0)
                    next.Due += next.Interval;
                else
                    _hostTimers.Remove(next);
            }
            OnServerThread(next.Callback);
        }
    }
}
