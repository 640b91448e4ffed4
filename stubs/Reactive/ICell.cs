using System;

// Stand-in for the ZergRush reactive library (not available): the cell interfaces, in the shape that the
// game's own PositionLine implements. A cell holds a value and tells its listeners when the value changes.
// Dirty is sent on every change; IsDirty and graphLayer belong to the library's update graph, which this
// stand-in does not have (see CellReactiveApi): a cell is never left dirty and sits on layer 0.

public interface ICell : IDisposable
{
    EmptyStream Dirty { get; }
    bool IsDirty { get; }
    int graphLayer { get; }

    // Calls the action on every change of the value.
    IDisposable OnChanged(Action action, Priority p = Priority.Normal);
}

public interface ICell<T> : ICell
{
    EqualityChecker<T> EqualityChecker { get; }

    // While false the cell holds back its notifications; set back to true, it notifies once if its value
    // differs from the one it had when paused.
    bool Active { get; set; }

    T value { get; }

    // Calls the action now with the value, then on every change.
    IDisposable Bind(Action<T> action, Priority p = Priority.Normal);

    // Calls the action on every change, not now.
    IDisposable ListenUpdates(Action<T> reaction, Priority p = Priority.Normal);

    // The update-graph forms: the same as Bind and ListenUpdates here.
    IDisposable BindGraph(Action<T> action, Priority p = Priority.Normal);
    IDisposable ListenGraphUpdates(Action<T> reaction, Priority p = Priority.Normal);
}
