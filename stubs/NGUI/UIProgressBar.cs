// Stand-in for NGUI: UIProgressBar, keeps a value between 0 and 1 and runs onChange when it changes
// (the foreground and thumb are not moved: nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public Transform thumb;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    public void Start()
    {
        ForceUpdate();
    }

    /// <summary>
    /// Sets the value, kept between 0 and 1; with notify, a change runs onChange.
    /// </summary>
    public void Set(float val, bool notify = true)
    {
        val = Mathf.Clamp01(val);
        if (val == mValue)
            return;
        mValue = val;
        ForceUpdate();
        if (notify)
            EventDelegate.Execute(onChange);
    }

    /// <summary>
    /// Brings the bar's widgets up to the value: nothing is drawn, so nothing to do.
    /// </summary>
    public void ForceUpdate()
    {
    }
}
