// Stand-in for the Unity engine (networking): DownloadHandlerBuffer, the body kept in memory.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www)
        {
            return www.downloadHandler == null ? null : www.downloadHandler.text;
        }
    }
}
