// Stand-in for the Unity engine (UI): ScrollRect, which never scrolls here but keeps its state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition { get; set; }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }
}
