using System;

// Stand-in for the ZergRush reactive library (not available): the connection helpers. The game names the
// class of AddTo twice, TelveVoReactives and OrganismWorkReactives (both in code written out by a decompiler);
// the second only forwards.
public static class TelveVoReactives
{
    // Puts the connection into the collector, which disposes it with the others.
    public static T AddTo<T>(this T connection, IConnectionCollector collector) where T : IDisposable
    {
        collector.Add(connection);
        return connection;
    }

    // Disposes the object if there is one, and clears the field that holds it.
    public static void DisposeSafe<T>(this T disposable, ref T field) where T : class, IDisposable
    {
        if (disposable != null) disposable.Dispose();
        field = null;
    }
}

public static class OrganismWorkReactives
{
    public static T AddTo<T>(T connection, IConnectionCollector collector) where T : IDisposable
    {
        return TelveVoReactives.AddTo(connection, collector);
    }
}
