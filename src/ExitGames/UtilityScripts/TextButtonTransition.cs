using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// RequireComponent guarantees the Text that Awake caches.
    /// </summary>
    [RequireComponent(typeof (Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Text _text;
        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;

        /// <summary>
        /// Must run before any pointer event, or _text is still null.
        /// </summary>
        public void Awake()
        {
            _text = GetComponent<Text>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _text.color = HoverColor;
        }

        /// <summary>
        /// Restores NormalColor rather than the colour held before hover. The text keeps its own
        /// colour until the first exit.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            _text.color = NormalColor;

        }
    }
}
