// Stand-in for the Unity engine (services): Application. The player here is an Android phone on a local
// network, so the game's mobile code paths run; persistentDataPath is a "persistent" folder under the current
// directory unless the start or a test sets another (SetPersistentDataPath, a stand-in-only call). Quit calls
// OnApplicationQuit, saves PlayerPrefs and sets PlayerLoop.QuitRequested; OpenURL prints the URL.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string s_PersistentDataPath;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>A folder of the run that keeps the game's saved files; made when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Stand-in only: where persistentDataPath points from now on (null: back to the default).</summary>
        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = path == null ? null : Path.GetFullPath(path);
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static void Quit()
        {
            if (PlayerLoop.QuitRequested)
                return;
            Lifecycle.SendApplicationQuit();
            PlayerPrefs.Save();
            PlayerLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        /// <summary>There is no advertising identifier here: the callback hears none, with tracking off.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod("", false, "");
            return true;
        }
    }
}
