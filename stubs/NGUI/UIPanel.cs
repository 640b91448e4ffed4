// Stand-in for NGUI: UIPanel, keeps its alpha, depth and clip region (nothing is drawn or clipped).
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth = 0;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public bool hasClipping
    {
        get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; }
    }

    /// <summary>
    /// Centre in x and y, size in z and w.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    /// <summary>
    /// The clip region's size when the panel clips, the screen's otherwise.
    /// </summary>
    public float width
    {
        get { return mClipping != UIDrawCall.Clipping.None ? mClipRange.z : Screen.width; }
    }

    public float height
    {
        get { return mClipping != UIDrawCall.Clipping.None ? mClipRange.w : Screen.height; }
    }
}
