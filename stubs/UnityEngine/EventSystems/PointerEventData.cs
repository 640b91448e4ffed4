// Stand-in for the Unity engine (event system): PointerEventData.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds only these properties; Unity's class has many more, such as button.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }
}
