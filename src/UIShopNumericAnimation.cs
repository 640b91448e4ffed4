/*
 * Floats a pooled number-and-icon label up from a target in the shop. Init takes an object from
 * the pool, fills its "NumericAnimation" label and "Icon" sprite, places it at the target, and
 * replays its position and alpha tweens. The position tween hides the object when it finishes. The
 * instance is found lazily on the UIShop object.
 */
using GameCore.UI.Shop;
using Galvaro.Tools;
using UnityEngine;

public class UIShopNumericAnimation : MonoBehaviour
{
    private static UIShopNumericAnimation instValue;

    public static UIShopNumericAnimation inst
    {
        get
        {
            if (instValue == null)
            {
                instValue = UIShop.instance.GetComponent<UIShopNumericAnimation>();
            }
            return instValue;
        }
    }

    public SimpleObjectPool pool;

    public void Init(Transform target, Content content, string text, int id = -100)
    {
        GameObject obj = pool.GetObject();

        UILabel numeric = obj.transform.Find("NumericAnimation").GetComponent<UILabel>();
        UI2DSprite icon = obj.transform.Find("Icon").GetComponent<UI2DSprite>();
        numeric.text = text;

        icon.sprite2D = SpecialOffer_lot.GetIconWithContext(content, id);
        // The object goes to the target's world position, and the tween then works from the
        // resulting local position.
        obj.transform.position = target.position;    
        var translateAnimation = obj.GetComponent<TweenPosition>();
        if (translateAnimation != null)
        {
            // Starts 50 up and 1 right of the placed position and rises 250 more. For example, a
            // local position of (0, 0) moves from (1, 50) to (1, 300).
            translateAnimation.from = obj.transform.localPosition + Vector3.up * 50 + Vector3.right * 1f;
            translateAnimation.to = translateAnimation.from + Vector3.up * 250;
            // Pooled objects are reused, so the hide handler is added only on an object's first
            // use. This keeps one handler per tween instead of stacking a new one on every Init.
            if (translateAnimation.onFinished.Count == 0)
            {
                translateAnimation.onFinished.Add(new EventDelegate(() =>
                {
                    ReactiveUI.SetActiveSafe(obj, false);
                }));
            }
            GalvaroTweensAnimator.PlayFormStart(translateAnimation);
        }

        var alphaAnimation = obj.GetComponent<TweenAlpha>();
        if (alphaAnimation != null)
        {
            GalvaroTweensAnimator.PlayFormStart(alphaAnimation);
        }
    }
}
