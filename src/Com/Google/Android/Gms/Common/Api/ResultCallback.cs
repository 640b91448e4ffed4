namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Constrained to Result, so every callback can read the status.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
