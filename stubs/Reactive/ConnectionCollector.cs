using System;
using System.Collections.Generic;

// Stand-in for the ZergRush reactive library (not available): collects connections (any IDisposable) and
// disposes them all at once. It can be filled again after Dispose.

public interface IConnectionCollector
{
    void Add(IDisposable connection);
}

public class ConnectionCollector : IConnectionCollector, IDisposable
{
    private List<IDisposable> _connections = new List<IDisposable>();

    public void Add(IDisposable connection)
    {
        _connections.Add(connection);
    }

    public void Dispose()
    {
        var connections = _connections;
        _connections = new List<IDisposable>();
        foreach (var connection in connections)
        {
            if (connection != null) connection.Dispose();
        }
    }
}
