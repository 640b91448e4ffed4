/*
 * One card in the item grid. Set fills the title, description, icon, background and price from the
 * config item named by the offer's first reward. OnClick opens the detail popup for this offer,
 * and OnBuy goes straight to DialogAccept.
 */
using ResourceCollection;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.Tools;
using UnityEngine;
using GameCore.UI.Shop;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
    public class UIShop_ItemsItem : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel descriptionLabel;
        public UILabel priceLabel;
        public UI2DSprite art;
        public UI2DSprite glow;

        private ShopItem myData;


        public void Set(ShopItem data)
        {
        
            // A null offer hides the card and returns early, so myData keeps its earlier value.
            gameObject.SetActive(data != null);
            if (data == null) return;
            myData = data;

            var reward = data.rewards.FirstMatch();
            var itemData = Profile.Inst.value.Config.Items[reward.customId];

            titleLabel.text = itemData.title;
            descriptionLabel.text = itemData.description;
            art.sprite2D = MainResourcesCollection.GetItem_Icon(itemData);
            glow.sprite2D = MainResourcesCollection.GetShopItem_BackGround(itemData.level, itemData.role);
            priceLabel.text = string.Empty + data.price;

        }

        public void OnClick()
        {
            UIShop_Items_Popup.inst.Init(myData);
            AudioManager.Play("menu_click");
        }

        public void OnBuy()
        {
            // Adds the local positions of the price label and its three parents to place the "+N"
            // label in the space of the next ancestor up. Any scale or rotation on those
            // transforms is ignored.
            UIShop_Items.inst.DialogAccept(myData, priceLabel.transform.localPosition + priceLabel.transform.parent.localPosition + priceLabel.transform.parent.parent.localPosition + priceLabel.transform.parent.parent.parent.localPosition);

        }
    }
}
