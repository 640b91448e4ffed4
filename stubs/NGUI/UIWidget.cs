// Stand-in for NGUI: UIWidget, keeps its colour, alpha, size, depth and pivot (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public delegate void OnDimensionsChanged();

    /// <summary>
    /// onRender is stored but never called here, since nothing is drawn; in NGUI the widget's draw
    /// call invokes it while rendering.
    /// </summary>
    public OnDimensionsChanged onChange;
    public UIDrawCall.OnRenderCallback onRender;

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    [SerializeField] private Vector4 mBorder = Vector4.zero;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// Widths and heights under 2 are raised to 2, as NGUI keeps them; a change calls onChange.
    /// </summary>
    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    public virtual Vector4 border
    {
        get { return mBorder; }
        set { mBorder = value; }
    }

    protected void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, 2);
        h = Mathf.Max(h, 2);
        if (w == mWidth && h == mHeight)
            return;
        mWidth = w;
        mHeight = h;
        CallOnChange();
    }

    protected void CallOnChange()
    {
        if (onChange != null)
            onChange();
    }
}
