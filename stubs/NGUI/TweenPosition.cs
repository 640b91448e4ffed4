// Stand-in for NGUI: TweenPosition, tweens the object's local position, raised along the way by
// arcDisplacement (fully at the middle, not at the ends).
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Vector3 arcDisplacement = Vector3.zero;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor + arcDisplacement * Mathf.Sin(factor * Mathf.PI);
    }

    /// <summary>
    /// Moves the object from where it stands to the position; a duration of 0 or less puts it there at once.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
