using System;

// Part of the stand-in for the ZergRush reactive library: a connection that runs its action once when disposed.
internal sealed class Disposable : IDisposable
{
    public static readonly IDisposable Empty = new Disposable(null);

    private Action _onDispose;

    public Disposable(Action onDispose)
    {
        _onDispose = onDispose;
    }

    public void Dispose()
    {
        var action = _onDispose;
        _onDispose = null;
        if (action != null) action();
    }
}
