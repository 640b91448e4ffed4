using System;

// Part of the stand-in for the ZergRush reactive library: the listeners of a stream or cell, kept ordered by
// priority (higher first, then in subscription order). The array is replaced on every change, so a send walks
// the listeners as they were when it began; a listener disposed meanwhile has a null Action and is skipped.
internal sealed class Listeners<TAction> where TAction : class
{
    internal sealed class Entry : IDisposable
    {
        public TAction Action;
        public Priority Priority;
        public Listeners<TAction> Owner;

        public void Dispose()
        {
            if (Owner != null) Owner.Remove(this);
            Owner = null;
            Action = null;
        }
    }

    public Entry[] Current = Array.Empty<Entry>();

    public IDisposable Add(TAction action, Priority priority)
    {
        var entry = new Entry { Action = action, Priority = priority, Owner = this };
        var old = Current;
        var at = 0;
        while (at < old.Length && old[at].Priority >= priority) at++;
        var list = new Entry[old.Length + 1];
        Array.Copy(old, 0, list, 0, at);
        list[at] = entry;
        Array.Copy(old, at, list, at + 1, old.Length - at);
        Current = list;
        return entry;
    }

    private void Remove(Entry entry)
    {
        var old = Current;
        var at = Array.IndexOf(old, entry);
        if (at < 0) return;
        var list = new Entry[old.Length - 1];
        Array.Copy(old, 0, list, 0, at);
        Array.Copy(old, at + 1, list, at, old.Length - at - 1);
        Current = list;
    }

    public void Clear()
    {
        foreach (var entry in Current)
        {
            entry.Owner = null;
            entry.Action = null;
        }
        Current = Array.Empty<Entry>();
    }
}
