/*
 * Shows a floating "+count" item icon. It takes an object from a pool, places it at the target's
 * world position, tweens it upward and fades it in or out using its own TweenAlpha. Finishing the
 * position tween deactivates the object so the pool can reuse it.
 */
using Galvaro.Tools;
using UnityEngine;

using GameCore.UI.Shop;
using GameCore.Common.Game.Items;

namespace GameCore.UI.Common
{
    public class UIWorkshopAnimation : MonoBehaviour
    {
        private static UIWorkshopAnimation instValue;

        /// <summary>
        /// Found lazily on the UIWorkShop instance and cached. The lookup repeats while the cached
        /// value is null.
        /// </summary>
        public static UIWorkshopAnimation inst
        {
            get
            {
                if (instValue == null)
                    instValue = UIWorkShop.instance.GetComponent<UIWorkshopAnimation>();

                return instValue;
            }
        }

        public SimpleObjectPool pool;

        public void Init(Transform target, ItemData data, int count)
        {
            var obj = pool.GetObject();
            // The pooled prefab needs children named NumericAnimation and Icon.
            var label = obj.transform.Find("NumericAnimation").GetComponent<UILabel>();
            var sprite = obj.transform.Find("Icon").GetComponent<UI2DSprite>();

            label.text = string.Concat("+", count);
            sprite.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(data);
            obj.transform.position = target.position;

            var posAnm = obj.GetComponent<TweenPosition>();
            if (posAnm != null)
            {
                // Starts 50 units above and 1 unit right of the placed position and rises a
                // further 250 units.
                posAnm.from = obj.transform.localPosition + Vector3.up * 50.0f + Vector3.right * 1.0f;
                posAnm.to = posAnm.from + Vector3.up * 250.0f;
                // Pooled objects are reused, so the deactivate handler is attached only when the
                // list is empty, to avoid stacking duplicates.
                if (posAnm.onFinished.Count == 0)
                    EventDelegate.Add(posAnm.onFinished, delegate { obj.SetActiveSafe(false); });
                posAnm.PlayFormStart();
            }
            var alphaAnm = obj.GetComponent<TweenAlpha>();
            if (alphaAnm != null)
                alphaAnm.PlayFormStart();
        }
    }
}
