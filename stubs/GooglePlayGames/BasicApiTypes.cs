// Stand-in for Google Play Games' BasicApi types that the repo's GooglePlayGames/IClientImpl.cs names in its
// signatures; nothing reads a member of them.
namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
    }

    public enum CommonStatusCodes
    {
    }

    public class PlayerStats
    {
    }
}
