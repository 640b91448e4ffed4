using System;

namespace GameCore.Net.Rest
{
    /// <summary>
    /// One send of a REST call, as its caller sees it: whether it is over, and its disposal.
    /// </summary>
    public interface IApiCallProcess : IDisposable
    {
        bool IsDone { get; }

        ICell<bool> Disposed { get; }
    }
}
