using System;
using System.Collections.Generic;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The update scope of the cells an ability or a target status builds ("InGraph" cells); a
    /// graph may hang under a parent graph, and is disposed with its owner. Disposing a graph
    /// disposes what was added to it and the graphs under it; a graph under a disposed parent is
    /// disposed at once.
    /// </summary>
    public class CellsGraph : IDisposable
    {
        private readonly CellsGraph _parent;
        private readonly List<IDisposable> _owned = new List<IDisposable>();
        private bool _disposed;

        public CellsGraph(CellsGraph parent = null)
        {
            _parent = parent;
            if (_parent != null) _parent.Add(this);
        }

        public bool Disposed
        {
            get { return _disposed; }
        }

        /// <summary>
        /// Keeps a cell or a connection in the graph, to be disposed with it.
        /// </summary>
        public T Add<T>(T item) where T : IDisposable
        {
            if (item == null) return item;
            if (_disposed) item.Dispose();
            else _owned.Add(item);
            return item;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            var owned = _owned.ToArray();
            _owned.Clear();
            foreach (var item in owned) item.Dispose();
            if (_parent != null) _parent._owned.Remove(this);
        }
    }
}
