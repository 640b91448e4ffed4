// Stand-in for NGUI: UIDragScrollView, lets drags on its object scroll a scroll view (no drag ever comes).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
