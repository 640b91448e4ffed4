// Stand-in for NGUI: TweenFill, tweens the fill amount of the object's sprite.
using UnityEngine;

public class TweenFill : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIBasicSprite mSprite;
    private float mFill = 1f;

    UIBasicSprite sprite
    {
        get
        {
            if (mSprite == null)
                mSprite = NGUITools.Existing<UIBasicSprite>(gameObject);
            return mSprite;
        }
    }

    /// <summary>
    /// The sprite's fill amount; kept here when the object has no sprite.
    /// </summary>
    public float value
    {
        get { return sprite != null ? sprite.fillAmount : mFill; }
        set
        {
            mFill = value;
            if (sprite != null)
                sprite.fillAmount = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
