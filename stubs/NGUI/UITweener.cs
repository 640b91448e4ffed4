// Stand-in for NGUI: UITweener, the base of the Tween* components. A tween advances in Update with the
// player loop's time (unscaled unless ignoreTimeScale is off), waits its delay, samples its curve and,
// played Once, stops at its end, disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    private static UITweener current;

    public Style style = Style.Once;
    public AnimationCurve animationCurve = DefaultCurve();
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;

    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted = false;
    private float mDelayLeft = 0f;
    private float mDuration = 0f;
    private float mAmountPerDelta = 1000f;
    private float mFactor = 0f;

    static AnimationCurve DefaultCurve()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    }

    /// <summary>
    /// How much the factor moves a second: 1/duration, negative while playing in reverse.
    /// </summary>
    float amountPerDelta
    {
        get
        {
            if (duration == 0f)
                return 1000f;
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    /// <summary>
    /// Where the tween stands, 0 at its start and 1 at its end.
    /// </summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            // The part of the frame left after the delay moves the tween.
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
                return;
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        mFactor += duration == 0f ? (mAmountPerDelta < 0f ? -1f : 1f) : amountPerDelta * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>
    /// Runs onFinished. The list is swapped out while it runs, so callbacks that add to it or clear it
    /// do not change this run; afterwards the run's delegates are kept with any added ones.
    /// </summary>
    void Finish()
    {
        if (current == this)
            return;
        UITweener before = current;
        current = this;
        List<EventDelegate> finished = onFinished;
        onFinished = new List<EventDelegate>();
        try
        {
            EventDelegate.Execute(finished);
        }
        finally
        {
            foreach (EventDelegate del in finished)
            {
                if (del != null && !onFinished.Contains(del))
                    onFinished.Add(del);
            }
            current = before;
        }
    }

    void OnDisable()
    {
        mStarted = false;
    }

    /// <summary>
    /// Applies the tween at the factor (clamped to 0..1) through its curve.
    /// </summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>
    /// Plays from where the tween stands toward its end (forward) or its start, enabling it.
    /// </summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward)
            mAmountPerDelta = -mAmountPerDelta;
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
        Update();
    }

    /// <summary>
    /// Goes back to the start of the way it plays (the end when playing in reverse) and waits the
    /// delay again.
    /// </summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public virtual void SetStartToCurrentValue()
    {
    }

    public virtual void SetEndToCurrentValue()
    {
    }

    /// <summary>
    /// Gets or adds the tween on the object and starts it afresh: forward, once, with the default
    /// curve and no onFinished delegates.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.delay = delay;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.animationCurve = DefaultCurve();
        comp.onFinished.Clear();
        comp.enabled = true;
        return comp;
    }
}
