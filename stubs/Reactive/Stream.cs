/*
 * Four stream classes, for one, two, three or no values, repeat one pattern: Listen registers the
 * action and its priority with a Listeners collection, Send calls every non-null Action among that
 * collection's Current entries, and Dispose clears it.
 */
using System;

// Stand-in for the ZergRush reactive library (not available): event streams. Send delivers synchronously to
// the listeners, by priority (see Priority); disposing the connection that Listen returns stops delivery, also
// in the middle of a send. Disposing the stream drops all its listeners.

public interface IStream<T>
{
    IDisposable Listen(Action<T> action, Priority p = Priority.Normal);
}

public interface IEmptyStream
{
    IDisposable Listen(Action action, Priority p = Priority.Normal);
}

public class Stream<T> : IStream<T>, IDisposable
{
    private readonly Listeners<Action<T>> _listeners = new Listeners<Action<T>>();

    public IDisposable Listen(Action<T> action, Priority p = Priority.Normal)
    {
        return _listeners.Add(action, p);
    }

    public void Send(T value)
    {
        foreach (var entry in _listeners.Current)
        {
            var action = entry.Action;
            if (action != null) action(value);
        }
    }

    public void Dispose()
    {
        _listeners.Clear();
    }
}

public class Stream<T1, T2> : IDisposable
{
    private readonly Listeners<Action<T1, T2>> _listeners = new Listeners<Action<T1, T2>>();

    public IDisposable Listen(Action<T1, T2> action, Priority p = Priority.Normal)
    {
        return _listeners.Add(action, p);
    }

    public void Send(T1 value1, T2 value2)
    {
        foreach (var entry in _listeners.Current)
        {
            var action = entry.Action;
            if (action != null) action(value1, value2);
        }
    }

    public void Dispose()
    {
        _listeners.Clear();
    }
}

public class Stream<T1, T2, T3> : IDisposable
{
    private readonly Listeners<Action<T1, T2, T3>> _listeners = new Listeners<Action<T1, T2, T3>>();

    public IDisposable Listen(Action<T1, T2, T3> action, Priority p = Priority.Normal)
    {
        return _listeners.Add(action, p);
    }

    public void Send(T1 value1, T2 value2, T3 value3)
    {
        foreach (var entry in _listeners.Current)
        {
            var action = entry.Action;
            if (action != null) action(value1, value2, value3);
        }
    }

    public void Dispose()
    {
        _listeners.Clear();
    }
}

public class EmptyStream : IEmptyStream, IDisposable
{
    private readonly Listeners<Action> _listeners = new Listeners<Action>();

    public IDisposable Listen(Action action, Priority p = Priority.Normal)
    {
        return _listeners.Add(action, p);
    }

    public void Send()
    {
        foreach (var entry in _listeners.Current)
        {
            var action = entry.Action;
            if (action != null) action();
        }
    }

    public void Dispose()
    {
        _listeners.Clear();
    }
}
