// Stand-in for PUN (Photon Unity Networking): the base class of PUN's behaviours.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
