namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Base of every result type; the status is all it exposes.
    /// </summary>
    public interface Result
    {
        Status getStatus();
    }
}
