// Stand-in for Google Play Games' native (PInvoke) types that the repo's GooglePlayGames/IClientImpl.cs names in
// its signatures; nothing reads a member of them.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }

    public class TokenClient
    {
    }
}
