using System;

// Stand-in for the ZergRush reactive library (not available): the connection helpers AddTo and DisposeSafe.
public static class ConnectionExtensions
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
