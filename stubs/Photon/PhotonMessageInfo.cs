// Stand-in for PUN (Photon Unity Networking): the sender and time of a PhotonView message, named by
// IPunObservable. The game has no PhotonView.
public struct PhotonMessageInfo
{
}
