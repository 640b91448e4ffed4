// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad network here, so an ad "plays" at once
// and is reported as watched to the end.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>Tells the options' result callback, before returning, that the ad finished.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
