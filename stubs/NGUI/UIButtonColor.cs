// Stand-in for NGUI: UIButtonColor, the colour of a button's widget in its normal state.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    [SerializeField] private Color mDefaultColor = Color.white;
    private bool mInitDone;

    /// <summary>
    /// Starts as the widget's colour; a new one is given to the widget at once.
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

    /// <summary>
    /// The widget on the button's object, if it has one.
    /// </summary>
    protected UIWidget targetWidget
    {
        get { return NGUITools.Existing<UIWidget>(gameObject); }
    }

    void Init()
    {
        if (mInitDone)
            return;
        mInitDone = true;
        UIWidget widget = targetWidget;
        if (widget != null)
            mDefaultColor = widget.color;
    }
}
