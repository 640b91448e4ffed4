using System;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The update scope of the cells an ability or a target status builds ("InGraph" cells); a
    /// graph may hang under a parent graph, and is disposed with its owner.
    /// </summary>
    public class CellsGraph : IDisposable
    {
        private readonly CellsGraph _parent;
        private bool _disposed;

        public CellsGraph(CellsGraph parent = null)
        {
            _parent = parent;
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
