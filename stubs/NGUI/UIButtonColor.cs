// Stand-in for NGUI: UIButtonColor, the colour of a button's target widget in its normal state.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    public GameObject tweenTarget;

    [SerializeField] private Color mDefaultColor = Color.white;
    private bool mInitDone;

    /// <summary>
    /// Starts as the target widget's colour; a new one is given to the target widget at once.
    /// </summary>
    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            UIWidget widget = targetWidget;
            if (widget != null)
                widget.color = value;
        }
    }

    protected UIWidget targetWidget
    {
        get
        {
            Init();
            return tweenTarget != null ? NGUITools.Existing<UIWidget>(tweenTarget) : null;
        }
    }

    void Init()
    {
        if (mInitDone)
            return;
        mInitDone = true;
        if (tweenTarget == null)
            tweenTarget = gameObject;
        UIWidget widget = NGUITools.Existing<UIWidget>(tweenTarget);
        if (widget != null)
            mDefaultColor = widget.color;
    }
}
