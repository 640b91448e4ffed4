// Stand-in for NGUI: TweenAlpha, tweens the alpha of the object's widget or panel.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect mRect;
    private float mAlpha = 1f;

    UIRect rect
    {
        get
        {
            if (mRect == null)
                mRect = NGUITools.Existing<UIRect>(gameObject);
            return mRect;
        }
    }

    /// <summary>
    /// The widget's or panel's alpha; kept here when the object has neither.
    /// </summary>
    public float value
    {
        get { return rect != null ? rect.alpha : mAlpha; }
        set
        {
            mAlpha = value;
            if (rect != null)
                rect.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
