using UnityEngine;

namespace GameCore.Tools
{
    public static class NetHelper
    {
        /// <summary>
        /// Appends key=value to the query of the URL (after "?" for the first parameter, "&amp;" for
        /// the next ones), the value escaped.
        /// </summary>
        public static string AddGetParam(string url, string key, string value)
        {
            var separator = url.Contains("?") ? "&" : "?";
            return url + separator + key + "=" + WWW.EscapeURL(value ?? string.Empty);
        }

        /// <summary>
        /// Drops a download that is no longer wanted: it is aborted and its resources freed, without
        /// waiting for it to end.
        /// </summary>
        public static void DisposeWWWInBackground(WWW www)
        {
            if (www == null)
                return;
            www.Dispose();
        }
    }
}
