using System;

// Part of the stand-in for the ZergRush reactive library: the cell that Map, Select and Merge return. Its
// value is a function of its source cells. While nobody listens it holds no connection and computes the value
// when read; from the first listener on it listens to its sources (before their other listeners), recomputes
// on every change of a source and notifies only when the result differs. Disposing it drops its listeners and
// its connections to the sources.
// Without the library's update graph, a cell that depends twice on one source (a diamond) may see one source
// updated before the other and notify an in-between value.
internal sealed class DerivedCell<T> : Cell<T>
{
    private readonly ICell[] _sources;
    private readonly Func<T> _compute;
    private IDisposable[] _connections;
    private int _listeners;

    public DerivedCell(Func<T> compute, params ICell[] sources)
    {
        _compute = compute;
        _sources = sources;
    }

    public override T value
    {
        get { return _connections != null ? Value : _compute(); }
    }

    public override IDisposable ListenUpdates(Action<T> reaction, Priority p = Priority.Normal)
    {
        if (Disposed) return Disposable.Empty;
        if (_connections == null)
        {
            Value = _compute();
            _connections = new IDisposable[_sources.Length];
            for (var i = 0; i < _sources.Length; i++)
                _connections[i] = _sources[i].OnChanged(Recompute, CellReactiveApi.First);
        }
        _listeners++;
        var connection = base.ListenUpdates(reaction, p);
        return new Disposable(() =>
        {
            connection.Dispose();
            if (--_listeners == 0) Disconnect();
        });
    }

    private void Recompute()
    {
        base.value = _compute();
    }

    private void Disconnect()
    {
        if (_connections == null) return;
        foreach (var connection in _connections) connection.Dispose();
        _connections = null;
    }

    public override void Dispose()
    {
        Disconnect();
        base.Dispose();
    }
}
