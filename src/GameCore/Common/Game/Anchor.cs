using System;

namespace GameCore.Common.Game
{
    /// <summary>
    /// A point a bot is held to (where it camps, or where it got stuck). It holds no resources of
    /// its own; a player disposes its anchors with itself.
    /// </summary>
    public class Anchor : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
