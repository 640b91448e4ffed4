// Stand-in for the Unity engine (event system): UIBehaviour, the base of the UnityEngine.UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
