// Stand-in for NGUI: TweenColor, tweens the colour of the object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private UIWidget mWidget;
    private Color mColor = Color.white;

    UIWidget widget
    {
        get
        {
            if (mWidget == null)
                mWidget = NGUITools.Existing<UIWidget>(gameObject);
            return mWidget;
        }
    }

    /// <summary>
    /// The older name of value.
    /// </summary>
    public Color color
    {
        get { return value; }
        set { this.value = value; }
    }

    /// <summary>
    /// The widget's colour; kept here when the object has no widget.
    /// </summary>
    public Color value
    {
        get { return widget != null ? widget.color : mColor; }
        set
        {
            mColor = value;
            if (widget != null)
                widget.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}
