using System;
using System.Collections.Generic;

// Stand-in for the ZergRush reactive library (not available): a cell whose value never changes. Bind calls
// the action once; nothing is ever sent. Intern hands out one shared cell per value; Remove drops a value's
// shared cell. The shared cells are kept under a lock, since matches run on several threads.
public class StaticCell<T> : Cell<T>
{
    private static readonly Dictionary<T, StaticCell<T>> Interned = new Dictionary<T, StaticCell<T>>();
    private static StaticCell<T> _internedNull;

    public StaticCell(T value) : base(value)
    {
    }

    public static StaticCell<T> Intern(T value)
    {
        lock (Interned)
        {
            if (value == null) return _internedNull ?? (_internedNull = new StaticCell<T>(value));
            StaticCell<T> cell;
            if (!Interned.TryGetValue(value, out cell))
            {
                cell = new StaticCell<T>(value);
                Interned.Add(value, cell);
            }
            return cell;
        }
    }

    public static void Remove(T value)
    {
        lock (Interned)
        {
            if (value == null) _internedNull = null;
            else Interned.Remove(value);
        }
    }

    public override T value
    {
        get { return Value; }
        set { throw new InvalidOperationException("A static cell's value does not change."); }
    }

    public override IDisposable ListenUpdates(Action<T> reaction, Priority p = Priority.Normal)
    {
        return Disposable.Empty;
    }
}
