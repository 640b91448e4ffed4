// Stand-in for Google Play Games' PlayGamesPlatform. There is no Play Games service here: sign-in always
// refuses, so no user is ever signed in.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        /// <summary>Refuses: the callback is told false at once.</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            callback?.Invoke(false);
        }

        public void SignOut()
        {
        }

        /// <summary>No one is signed in, so the name is empty.</summary>
        public string GetUserDisplayName()
        {
            return string.Empty;
        }
    }
}
