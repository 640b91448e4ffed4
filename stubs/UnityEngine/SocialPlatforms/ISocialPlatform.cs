// Stand-in for the Unity engine (social platforms): ISocialPlatform.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
