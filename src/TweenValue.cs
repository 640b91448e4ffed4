/*
 * Tweens an integer between from and to and writes it into the UILabel on the same GameObject,
 * optionally with a plus sign for positive values.
 */
using UnityEngine;

/// <summary>
/// Tween the value.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Value")]
public class TweenValue : UITweener
{
    public int from = 0;
    public int to = 0;

    /// <summary>
    /// When set, positive values are shown as "+5"; zero and negatives get no sign.
    /// </summary>
    public bool isShowPlus = false;


    [System.Obsolete("Use 'value' instead")]
    public int alpha { get { return this.value; } set { this.value = value; } }

    void Cache()
    {
    }

    int currentValue = 0;
    public int value 
    {
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = value;
            UILabel lbl = gameObject.GetComponent<UILabel>();
            if (lbl != null)
            {
                if (currentValue > 0 && isShowPlus)
                {
                    lbl.text = "+" + currentValue.ToString();
                }
                else
                {
                    lbl.text = currentValue.ToString();
                }
            }
        }
    }

    public int TryParseValue()
    {
        int outValue = 0;

        UILabel lbl = gameObject.GetComponent<UILabel>();
        if (lbl != null)
        {
            // Returns 0 when there is no label or its text is not an integer; a leading "+"
            // written by value still parses.
            int.TryParse(lbl.text, out outValue);
        }

        return outValue;
    }

    /// <summary>
    /// The cast truncates toward zero, e.g. from 0 to 10 at factor 0.55 gives 5.
    /// </summary>
    protected override void OnUpdate (float factor, bool isFinished) { value = (int)Mathf.Lerp(from, to, factor); }

    static public TweenAlpha Begin (GameObject go, float duration, int value, float delay = 0)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration, delay);
        comp.from = comp.value;
        comp.to = value;

        // A duration of zero or less jumps straight to the end value and disables the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }



    public override void SetStartToCurrentValue () {from = value; }
    public override void SetEndToCurrentValue () { to = value; }
}
