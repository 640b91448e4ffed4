namespace GameCore.Net.Rest
{
    /// <summary>
    /// A call that sends a RequestContainer: at once, or prepared first so that the send gets handlers
    /// of its own.
    /// </summary>
    public interface IApiCallWithProto
    {
        IApiCallProcess Send(RequestContainer container);

        RestBase.ApiCall.BaseApiCallProcess Prepare(RequestContainer container);
    }
}
