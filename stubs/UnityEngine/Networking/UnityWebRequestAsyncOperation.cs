// Stand-in for the Unity engine (networking): the operation SendWebRequest returns; a coroutine that
// yields it waits until the request is done.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone
        {
            get
            {
                if (!webRequest.isDone)
                    return false;
                // Raises completed on the thread that sees the end (the player loop's).
                Complete();
                return true;
            }
        }

        public override float progress
        {
            get { return webRequest.downloadProgress; }
        }
    }
}
