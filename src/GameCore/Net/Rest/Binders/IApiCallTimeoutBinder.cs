namespace GameCore.Net.Rest.Binders
{
    /// <summary>
    /// The step of the call builder that sets how long an attempt waits for its response.
    /// </summary>
    public interface IApiCallTimeoutBinder
    {
        RestBase.ApiCall SetTimeout(float seconds);
    }
}
