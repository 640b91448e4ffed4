/*
 * One item cell in the limited-offer grid. SetLot shows the item's icon and makes a tap on the
 * background open that item's description tooltip, at the level set by the common property
 * itemsLevelForOffer1.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Common.Game.Items;
using Galvaro.Tools;
using GameCore.UI.Common;

namespace GameCore.UI.Shop.LimitOffer
{
    public class UILimitOffer_lot : MonoBehaviour
    {
        [SerializeField]
        UI2DSprite _backgorund;

        [SerializeField]
        UI2DSprite _icon;

        public void SetLot(int itemId)
        {
            ItemData item = Config.Inst.GetItemById(itemId);
       
            _icon.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(item);

            // The level is read once and captured for the tooltip.
            var level = Config.Inst.GetCommonProp(CommonProp.itemsLevelForOffer1);
            var btnClick = _backgorund.GetComponent<GalvaroSimpleButton>();
            // Each SetLot call adds another handler; UILimitOffer calls it at most once on each
            // newly created lot.
            EventDelegate.Add(btnClick.onClick, () =>
                                                    {
                                                        // The position is measured relative to the transform
                                                        // four parents above this one, so the lot's depth in
                                                        // the hierarchy affects where the tooltip appears.
                                                        TooltipManager.instance.ShowItemDescription(itemId, GalvaroComonTool.GetRelativeLocalPosition(_icon.transform, this.transform.parent.parent.parent.parent), true, level);
                                                        // Records this lot as the object the open
                                                        // description belongs to.
                                                        TooltipManager.instance.objPressDescription = this.gameObject;
                                                    });
        }

    }
}
