// Stand-in for PUN (Photon Unity Networking), as the project customised it: the error event of a failed
// connect. The in-process server is always reachable, so it is never raised.
using System;

public class NetworkingPeer
{
    public static event Action ConnectingError;
}
