// Stand-in for NGUI: UIDrawCall, only the types that widgets and panels name (nothing is drawn).
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }

    public delegate void OnRenderCallback(Material mat);
}
