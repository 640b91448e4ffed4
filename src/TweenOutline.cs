/*
 * Tweens the alpha of a UILabel's effect color between from and to, leaving its RGB unchanged.
 */
using UnityEngine;

/// <summary>
/// Tween the color.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Outline")]
public class TweenOutline : UITweener
{
    public float from = 0;
    public float to = 1f;



    [System.Obsolete("Use 'value' instead")]
    public float alpha { get { return this.value; } set { this.value = value; } }

    UILabel labelValue;

    /// <summary>
    /// Cached lazily; OnEnable refreshes the cache when the label exists.
    /// </summary>
    UILabel label { get { if (labelValue == null) labelValue = GetComponent<UILabel>(); return labelValue; } }
    float currentValue = 0;
    public float value { get { return currentValue; } 
        set 
        {
            currentValue = value;
            // Adds (0,0,0, value minus alpha), which sets the alpha to value; e.g. alpha 0.3 and
            // value 0.8 add 0.5.
            label.effectColor += Color.black * (-label.effectColor.a + currentValue);
        }
    }

    protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    void OnEnable()
    {
        UILabel lbl = gameObject.GetComponent<UILabel>();
        if (lbl != null)
        {
            labelValue = lbl;
        }
    }

    public override void SetStartToCurrentValue () { from = value; }
    public override void SetEndToCurrentValue () { to = value; }
}
