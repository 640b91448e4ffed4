// Stand-in for NGUI: UILabel, keeps its text, font size, colours and overflow settings (nothing is drawn or measured).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Font mTrueTypeFont;
    [SerializeField] private Color mEffectColor = Color.black;
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] private int mOverflowWidth = 0;

    /// <summary>
    /// Never null: null is kept as an empty text. A new text calls onChange, since a label's size
    /// follows its text.
    /// </summary>
    public string text
    {
        get { return mText; }
        set
        {
            string text = value ?? "";
            if (text == mText)
                return;
            mText = text;
            CallOnChange();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set { mTrueTypeFont = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    public int overflowWidth
    {
        get { return mOverflowWidth; }
        set { mOverflowWidth = value; }
    }

    /// <summary>
    /// Prepares NGUI's text renderer for this label: nothing to prepare here.
    /// </summary>
    public void UpdateNGUIText()
    {
    }
}
