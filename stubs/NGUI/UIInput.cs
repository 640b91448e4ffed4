// Stand-in for NGUI: UIInput, an editable text field. Its value is kept and shown on its label; a new
// value runs onChange, a submit runs onSubmit. The start types into it through NGUIHost.Type.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : UIWidgetContainer
{
    private static UIInput selection;

    public UILabel label;

    public bool submitOnUnselect = false;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mValue = "";
    [SerializeField] private string mDefaultText = "";

    /// <summary>
    /// Never null. A new value is shown on the label and runs onChange.
    /// </summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string text = value ?? "";
            if (text == mValue)
                return;
            mValue = text;
            UpdateLabel();
            EventDelegate.Execute(onChange);
        }
    }

    /// <summary>
    /// Shown on the label while the value is empty.
    /// </summary>
    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    /// <summary>
    /// One input has the focus at a time. Losing it submits when submitOnUnselect is set.
    /// </summary>
    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                if (selection == this)
                    return;
                if (selection != null)
                    selection.isSelected = false;
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
                if (submitOnUnselect)
                    Submit();
            }
        }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }

    void UpdateLabel()
    {
        if (label == null)
            label = GetComponentInChildren<UILabel>();
        if (label != null)
            label.text = mValue.Length == 0 ? mDefaultText : mValue;
    }
}
