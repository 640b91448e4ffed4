// Stand-in for PUN (Photon Unity Networking): the callbacks of the connection and the room. PhotonHandler calls
// them on every active PunBehaviour during the frame in which the server's answer is taken from the queue.
namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        /// <summary>
        /// codeAndMsg: the error code (short) and its message (string).
        /// </summary>
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }
    }
}
