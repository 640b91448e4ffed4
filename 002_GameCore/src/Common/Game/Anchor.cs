using System;

namespace GameCore.Common.Game
{
    /// <summary>
    /// A point a bot is held to (where it camps, or where it got stuck).
    /// </summary>
    public class Anchor : IDisposable
    {
        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
