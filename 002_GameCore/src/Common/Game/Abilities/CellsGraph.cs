using System;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The update scope of the cells an ability or a target status builds ("InGraph" cells); a
    /// graph may hang under a parent graph, and is disposed with its owner.
    /// </summary>
    public class CellsGraph : IDisposable
    {
        public readonly CellsGraph parent;

        public bool Disposed { get; private set; }

        public CellsGraph(CellsGraph parent = null)
        {
            this.parent = parent;
        }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
