// Stand-in for NGUI: UI2DSprite, a widget showing a Unity Sprite (the sprite and shader are kept; nothing is drawn).
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] private Sprite mSprite;
    [SerializeField] private Shader mShader;
    [SerializeField] private bool mFixedAspect = false;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set { mSprite = value; }
    }

    public Shader shader
    {
        get { return mShader; }
        set { mShader = value; }
    }

    public bool fixedAspect
    {
        get { return mFixedAspect; }
        set { mFixedAspect = value; }
    }
}
