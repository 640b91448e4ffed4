using System;
using System.Collections.Generic;

// Stand-in for the ZergRush reactive library (not available): decides whether a cell's new value differs
// from the old one (a cell notifies only on a difference). By default it is the type's own equality.
public class EqualityChecker<T>
{
    internal static readonly EqualityChecker<T> Default = new EqualityChecker<T>();

    private readonly Func<T, T, bool> _equal;

    public EqualityChecker()
    {
        _equal = EqualityComparer<T>.Default.Equals;
    }

    public EqualityChecker(Func<T, T, bool> equal)
    {
        _equal = equal;
    }

    public bool AreEqual(T a, T b)
    {
        return _equal(a, b);
    }
}
