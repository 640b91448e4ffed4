using UnityEngine;

namespace GameCore.Net.Rest
{
    /// <summary>
    /// Makes the process that does one send of a call over a given transport; header is the content type.
    /// </summary>
    public interface IApiCallProcessFactory
    {
        RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, string msg, string header);

        RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, WWWForm form, string header);

        RestBase.ApiCall.BaseApiCallProcess Create(RestBase.ApiCall call, byte[] data, string header);
    }
}
