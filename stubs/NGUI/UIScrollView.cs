// Stand-in for NGUI: UIScrollView. Nothing is drawn or dragged, so the content stays at its start and
// the scroll bar is kept there.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar verticalScrollBar;

    /// <summary>
    /// Brings the content back to its start.
    /// </summary>
    public void ResetPosition()
    {
        UpdatePosition();
        UpdateScrollbars();
    }

    /// <summary>
    /// Recomputes the content's place in the panel: it does not move here.
    /// </summary>
    public void UpdatePosition()
    {
    }

    /// <summary>
    /// The scroll bar shows the content's place: its start.
    /// </summary>
    public void UpdateScrollbars()
    {
        if (verticalScrollBar != null)
            verticalScrollBar.value = 0f;
    }
}
