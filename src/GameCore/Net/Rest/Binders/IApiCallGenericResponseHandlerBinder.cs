using System;

namespace GameCore.Net.Rest.Binders
{
    /// <summary>
    /// The step of the call builder that sets the handler of every response's HTTP code.
    /// </summary>
    public interface IApiCallGenericResponseHandlerBinder
    {
        RestBase.ApiCall OnGenericResponse(Action<int> handler);
    }
}
