// Stand-in for the Unity engine (event system): BaseEventData.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public bool used { get; private set; }

        public GameObject selectedObject { get; set; }

        public void Use()
        {
            used = true;
        }
    }
}
