// Stand-in for the Unity engine (networking): UploadHandlerRaw, a body held in memory.
namespace UnityEngine.Networking
{
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data)
        {
        }
    }
}
