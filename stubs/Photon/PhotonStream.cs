// Stand-in for PUN (Photon Unity Networking): the stream of a PhotonView's serialization, named by
// IPunObservable. The game has no PhotonView, so nothing is written or read.
public class PhotonStream
{
}
