using System;
using System.Collections.Generic;

// Stand-in for the ZergRush reactive library (not available): cells computed from other cells (see
// DerivedCell). The "InGraph" forms take the game's update graph (a CellsGraph) in the library; this stand-in
// has no update graph, so the graph argument is ignored and those cells update immediately, like Map and Merge.
public static class CellReactiveApi
{
    // The priority of a derived cell's own connection to its sources: above every Priority member, so that it
    // is up to date before the sources' other listeners run.
    internal const Priority First = (Priority)int.MaxValue;

    public static ICell<TR> Map<T, TR>(this ICell<T> cell, Func<T, TR> func)
    {
        return new DerivedCell<TR>(() => func(cell.value), cell);
    }

    public static ICell<TR> Select<T, TR>(this ICell<T> cell, Func<T, TR> func)
    {
        return cell.Map(func);
    }

    public static ICell<TR> Merge<T1, T2, TR>(this ICell<T1> a, ICell<T2> b, Func<T1, T2, TR> func)
    {
        return new DerivedCell<TR>(() => func(a.value, b.value), a, b);
    }

    public static ICell<TR> Merge<T1, T2, T3, TR>(this ICell<T1> a, ICell<T2> b, ICell<T3> c, Func<T1, T2, T3, TR> func)
    {
        return new DerivedCell<TR>(() => func(a.value, b.value, c.value), a, b, c);
    }

    // A cell computed from a list of cells of one type.
    public static ICell<TR> Merge<T, TR>(Func<IList<ICell<T>>, TR> func, IEnumerable<ICell<T>> cells)
    {
        var sources = new List<ICell<T>>(cells);
        return new DerivedCell<TR>(() => func(sources), sources.ToArray());
    }

    public static ICell<TR> MapInGraph<T, TR>(this ICell<T> cell, object graph, Func<T, TR> func)
    {
        return cell.Map(func);
    }

    public static ICell<TR> MergeInGraph<T1, T2, TR>(this ICell<T1> a, object graph, ICell<T2> b, Func<T1, T2, TR> func)
    {
        return a.Merge(b, func);
    }

    // Calls the action now with (value, value), then on every change with (previous value, new value).
    public static IDisposable BindHistoric<T>(this ICell<T> cell, Action<T, T> action)
    {
        var previous = default(T);
        var connection = cell.ListenUpdates(v =>
        {
            var old = previous;
            previous = v;
            action(old, v);
        });
        previous = cell.value;
        action(previous, previous);
        return connection;
    }

    // The generic form of ICell<T>.Bind, for callers that name the type argument.
    public static IDisposable Bind<T>(this ICell<T> cell, Action<T> action, Priority p = Priority.Normal)
    {
        return cell.Bind(action, p);
    }
}
