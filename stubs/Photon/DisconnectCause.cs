// Stand-in for PUN (Photon Unity Networking): why a connection failed (OnConnectionFail).
public enum DisconnectCause
{
    DisconnectByServer,
    DisconnectByClientTimeout,
    InternalReceiveException,
    Exception
}
