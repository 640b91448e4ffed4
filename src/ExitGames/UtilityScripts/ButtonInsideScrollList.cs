using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// Lets a button inside a ScrollRect be pressed without the list scrolling under the pointer.
    /// </summary>
    public class ButtonInsideScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;

        private void Start()
        {
            // Looked up once. With no ScrollRect among the parents, both handlers do nothing.
            this.scrollRect = GetComponentInParent<ScrollRect>();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (this.scrollRect != null)
            {
                // StopMovement kills any leftover inertia, and disabling blocks dragging while the
                // button is held.
                this.scrollRect.StopMovement();
                this.scrollRect.enabled = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (this.scrollRect != null && this.scrollRect.enabled == false)
            {
                this.scrollRect.enabled = true;
            }
        }
    }
}
