// Stand-in for NGUI: UIButton. A click (the OnClick message, see UICamera.Notify) runs onClick while the
// button is enabled; normalSprite2D is the sprite shown on its UI2DSprite.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    private static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private Sprite mNormalSprite2D;

    /// <summary>
    /// The button's UI2DSprite shows a new sprite at once.
    /// </summary>
    public Sprite normalSprite2D
    {
        get { return mNormalSprite2D; }
        set
        {
            mNormalSprite2D = value;
            UI2DSprite sprite = targetWidget as UI2DSprite;
            if (sprite != null)
                sprite.sprite2D = value;
        }
    }

    /// <summary>
    /// A button takes clicks when enabled and its collider, if it has one, is enabled too.
    /// </summary>
    private bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider col = NGUITools.Existing<Collider>(gameObject);
            return col == null || col.enabled;
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
