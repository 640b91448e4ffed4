// Stand-in for the Unity engine (social platforms): ILocalUser, the signed-in player.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }

        void Authenticate(Action<bool> callback);
    }
}
