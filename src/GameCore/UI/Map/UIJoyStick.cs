using UnityEngine;

namespace GameCore.UI.Map
{
    /// <summary>
    /// On-screen stick of the match screen: while pressed, the drag from the press point, divided
    /// by the radius and clamped to one, is the stick offset.
    /// </summary>
    public class UIJoyStick : MonoBehaviour
    {
        public float radius = 100f;

        private bool _pressed;
        private Vector2 _drag;

        /// <summary>
        /// The stick offset, zero when the stick is not held; its length is at most one.
        /// </summary>
        public Vector2 GetTouchPosition
        {
            get
            {
                if (!_pressed)
                    return Vector2.zero;
                Vector2 offset = _drag / radius;
                return offset.magnitude > 1f ? offset.normalized : offset;
            }
        }

        public void Reset()
        {
            _pressed = false;
            _drag = Vector2.zero;
        }

        void OnPress(bool isPressed)
        {
            _pressed = isPressed;
            _drag = Vector2.zero;
        }

        void OnDrag(Vector2 delta)
        {
            if (_pressed)
                _drag += delta;
        }
    }
}
