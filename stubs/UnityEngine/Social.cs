// Stand-in for the Unity engine (social platforms): Social. The built-in platform signs nobody in:
// Authenticate answers false at once. A platform plug-in may set Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new LocalPlatform()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        private sealed class LocalPlatform : ISocialPlatform
        {
            private readonly ILocalUser m_User = new RefusedUser();

            public ILocalUser localUser { get { return m_User; } }
        }

        private sealed class RefusedUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return ""; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                    callback(false);
            }
        }
    }
}
