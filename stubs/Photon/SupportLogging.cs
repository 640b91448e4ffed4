// Stand-in for PUN (Photon Unity Networking): the support logger component that SupportLogger adds; traffic
// statistics of the in-process connection are not logged.
using UnityEngine;

public class SupportLogging : MonoBehaviour
{
    public bool LogTrafficStats;
}
