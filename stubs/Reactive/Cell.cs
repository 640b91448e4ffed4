using System;

// Stand-in for the ZergRush reactive library (not available): a cell that holds a value. Setting a value that
// differs (by EqualityChecker) notifies the listeners synchronously, by priority. SetInputCell makes the cell
// follow another cell. Subclasses (the game's HistoryCell, PlayerSlot, GameInstanceState) use Value (the stored
// value), update (the listeners' stream, null until someone listens), the virtual value and Dispose.
public class Cell<T> : ICell<T>
{
    protected T Value;
    protected Stream<T> update;

    private EmptyStream _dirty;
    private IDisposable _input;
    private bool _active = true;
    private T _pausedValue;

    public Cell()
    {
    }

    public Cell(T value)
    {
        Value = value;
    }

    /// <summary>The value as text: the game writes cells into labels ("Level " + profile.Level).</summary>
    public override string ToString()
    {
        return value != null ? value.ToString() : "";
    }

    public EqualityChecker<T> EqualityChecker { get; set; } = EqualityChecker<T>.Default;

    public bool Disposed { get; private set; }

    public virtual T value
    {
        get { return Value; }
        set
        {
            if (EqualityChecker.AreEqual(Value, value)) return;
            Value = value;
            Notify();
        }
    }

    public bool Active
    {
        get { return _active; }
        set
        {
            if (_active == value) return;
            _active = value;
            if (!value) _pausedValue = Value;
            else if (!EqualityChecker.AreEqual(_pausedValue, Value)) Notify();
        }
    }

    public EmptyStream Dirty
    {
        get { return _dirty ?? (_dirty = new EmptyStream()); }
    }

    public bool IsDirty
    {
        get { return false; }
    }

    public int graphLayer
    {
        get { return 0; }
    }

    private void Notify()
    {
        if (!_active) return;
        if (update != null) update.Send(Value);
        if (_dirty != null) _dirty.Send();
    }

    public IDisposable Bind(Action<T> action, Priority p = Priority.Normal)
    {
        var connection = ListenUpdates(action, p);
        action(value);
        return connection;
    }

    public virtual IDisposable ListenUpdates(Action<T> reaction, Priority p = Priority.Normal)
    {
        if (Disposed) return Disposable.Empty;
        return (update ?? (update = new Stream<T>())).Listen(reaction, p);
    }

    public IDisposable BindGraph(Action<T> action, Priority p = Priority.Normal)
    {
        return Bind(action, p);
    }

    public IDisposable ListenGraphUpdates(Action<T> reaction, Priority p = Priority.Normal)
    {
        return ListenUpdates(reaction, p);
    }

    public IDisposable OnChanged(Action action, Priority p = Priority.Normal)
    {
        return ListenUpdates(_ => action(), p);
    }

    // The cell takes the input's value now and on every change of it, until another input is set or the cell
    // is disposed. Null stops following.
    public void SetInputCell(ICell<T> input)
    {
        if (_input != null) _input.Dispose();
        _input = input == null ? null : input.Bind(v => value = v, CellReactiveApi.First);
    }

    public virtual void Dispose()
    {
        if (Disposed) return;
        Disposed = true;
        if (_input != null) _input.Dispose();
        _input = null;
        if (update != null) update.Dispose();
        update = null;
        if (_dirty != null) _dirty.Dispose();
    }
}

// Stand-in for the ZergRush reactive library: the static helpers named after the cell.
public static class Cell
{
    public static ICell<TR> Merge<T1, T2, TR>(ICell<T1> a, ICell<T2> b, Func<T1, T2, TR> func)
    {
        return CellReactiveApi.Merge(a, b, func);
    }

    public static ICell<T> Intern<T>(T value)
    {
        return StaticCell<T>.Intern(value);
    }
}

// Stand-in for the ZergRush reactive library: a cell of float.
public class FloatCell : Cell<float>
{
    public FloatCell()
    {
    }

    public FloatCell(float value) : base(value)
    {
    }
}

// Stand-in for the ZergRush reactive library: a cell of bool.
public class BoolCell : Cell<bool>
{
    public BoolCell()
    {
    }

    public BoolCell(bool value) : base(value)
    {
    }
}
