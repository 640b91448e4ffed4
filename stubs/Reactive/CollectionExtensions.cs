using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Stand-in for the collection helpers that come with the ZergRush reactive library (not available; nothing in
// the game defines them): FirstMatch, Random, ForEach, ConvertAll, ClearSafe, ClearAndDisposeSafe.
public static class CollectionExtensions
{
    private static readonly System.Random Rng = new System.Random();

    // The first element that matches, or the first element when no predicate is given; default if none.
    public static T FirstMatch<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
    {
        foreach (var item in source)
        {
            if (predicate == null || predicate(item)) return item;
        }
        return default(T);
    }

    // An element picked at random (default for an empty sequence).
    public static T Random<T>(this IEnumerable<T> source)
    {
        var list = source as IList<T> ?? source.ToList();
        return list.Count == 0 ? default(T) : list[Rng.Next(list.Count)];
    }

    // Up to count different elements picked at random.
    public static List<T> Random<T>(this IEnumerable<T> source, int count)
    {
        var pool = source.ToList();
        var result = new List<T>();
        while (result.Count < count && pool.Count > 0)
        {
            var at = Rng.Next(pool.Count);
            result.Add(pool[at]);
            pool.RemoveAt(at);
        }
        return result;
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source) action(item);
    }

    // A new list of the elements converted, in order (the form that names both element types).
    public static List<TOut> ConvertAll<T, TOut>(this List<T> source, Func<T, TOut> convert)
    {
        var result = new List<TOut>(source.Count);
        foreach (var item in source) result.Add(convert(item));
        return result;
    }

    // Clears the collection if there is one, and clears the field that holds it.
    public static void ClearSafe<TCollection>(this TCollection collection, ref TCollection field) where TCollection : class, IEnumerable
    {
        if (collection != null) Clear(collection);
        field = null;
    }

    // Disposes the elements, clears the collection if there is one, and clears the field that holds it.
    public static void ClearAndDisposeSafe<TCollection>(this TCollection collection, ref TCollection field) where TCollection : class, IEnumerable
    {
        if (collection != null)
        {
            foreach (var item in collection.Cast<object>().ToList())
            {
                var disposable = item as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            Clear(collection);
        }
        field = null;
    }

    private static void Clear(IEnumerable collection)
    {
        var list = collection as IList;
        if (list != null) list.Clear();
        var dictionary = collection as IDictionary;
        if (dictionary != null) dictionary.Clear();
    }
}
