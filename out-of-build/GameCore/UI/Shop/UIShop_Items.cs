/*
 * Builds the shop's two item grids, one for survivors and one for maniacs, and runs the purchase
 * confirmation. InitShopItems fills both grids once from the item offers returned by
 * ShopController, splitting them by how many config items belong to each role. The cards call
 * DialogAccept, which checks gold, sends the buy request, closes the dialog and plays a pooled
 * "+N" label tween at a given position. The static inst is looked up lazily on UIShop.instance, so
 * the component must sit on that object.
 */
using System.Collections.Generic;
using ResourceCollection;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.Tools;
using UnityEngine;
using Galvaro.Tools;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
    public class UIShop_Items : MonoBehaviour
    {

        private static UIShop_Items instValue;
        public static UIShop_Items inst
        {
            get
            {
                if (instValue == null)
                    instValue = UIShop.instance.GetComponent<UIShop_Items>();
                return instValue;
            }
        }

        public GameObject prefabSurvivor;
        public GameObject prefabManiac;
        public GameObject listContainerSurvivor;
        public GameObject listContainerManiac;
        /// <summary>
        /// ShopItems shown in the survivor grid, in display order. GetItemListId and the popup's
        /// left and right navigation read this list.
        /// </summary>
        [HideInInspector]
        public List<ShopItem> currentListSurvivor = new List<ShopItem>();
        [HideInInspector]
        public List<ShopItem> currentListManiac = new List<ShopItem>();

        private List<UIShop_ItemsItem> itemsListSurvivor = new List<UIShop_ItemsItem>();
        private List<UIShop_ItemsItem> itemsListManiac = new List<UIShop_ItemsItem>();

        //Диалог в последующей покупке вещей 
        public GameObject panelDialog;
        public UILabel dialogTitle;
        public UILabel dialogPriceLabel;
        public UI2DSprite dialogItemArt;
        [SerializeField]
        SimpleObjectPool numericAnimation;

        /// <summary>
        /// Keeps InitShopItems from cloning the cards a second time when it is called again.
        /// </summary>
        private bool isAwake = false;
        /// <summary>
        /// Reads the lists through inst, not this. Any role other than Survivor returns the maniac
        /// ids.
        /// </summary>
        public List<int> GetItemListId(Role role)
        {
            List<int> listId = new List<int>();
            var list = role == Role.Survivor ? inst.currentListSurvivor : inst.currentListManiac;
            foreach (var item in list)
            {
                listId.Add(item.id);
            }
            return listId;
        }

        public void InitShopItems()
        {
            if (!isAwake)
            {
                SetSurvivorItemList();
                SetManiacItemList();
                isAwake = true;
            }
        }

        /// <summary>
        /// Takes the first N item offers, where N is the number of survivor items in the config, so
        /// survivor offers must come first in shop order.
        /// </summary>
        public void SetSurvivorItemList()
        {
            // Offer order follows the enumeration order of the config's ShopItems dictionary,
            // which is what the first-N rule depends on.
            var shopItems = ShopController.GetShopItems(RewardType.Item);
            var countSurvivorItems = 0;
            foreach (var item in Config.Inst.Items.Values)
            {
                if (item.role == Role.Survivor)
                {
                    countSurvivorItems++;
                }
            }
            var indexItem = 0;
            // Requires at least countSurvivorItems item offers, because the index only counts
            // upward from 0.
            for (var i = 0; i < countSurvivorItems; ++i)
            {
                var item = NGUITools.AddChild(listContainerSurvivor, prefabSurvivor);
                // Two cards per column: i=0 → (0,0), i=1 → (0,-450), i=2 → (390,0), i=3 →
                // (390,-450), relative to the prefab's position.
                item.transform.localPosition = prefabSurvivor.transform.localPosition + new Vector3(390 * (i / 2), -450 * (i % 2), 0);
                var script = item.GetComponent<UIShop_ItemsItem>();
                script.Set(shopItems[indexItem]);
                currentListSurvivor.Add(shopItems[indexItem]);
                itemsListSurvivor.Add(script);
                indexItem++;
            }

            // The prefab is a template inside the container. It is hidden only after cloning, so
            // the clones start active.
            prefabSurvivor.SetActiveSafe(false);
        }
        public void SetManiacItemList()
        {
            var shopItems = ShopController.GetShopItems(RewardType.Item);
            var countManiacItems = 0;
            foreach (var item in Config.Inst.Items.Values)
            {
                if (item.role == Role.Maniac)
                {
                    countManiacItems++;
                }
            }
            // Maniac offers are taken from the end of the list and are expected to be the last N
            // entries.
            var indexItem = shopItems.Count - countManiacItems;
            // Example: with 10 offers and 4 maniac items, indexItem runs from 6 to 9.
            for (var i = 0; i < countManiacItems; ++i)
            {
                var item = NGUITools.AddChild(listContainerManiac, prefabManiac);
                item.transform.localPosition = prefabManiac.transform.localPosition + new Vector3(390 * (i / 2), -450 * (i % 2), 0);
                var script = item.GetComponent<UIShop_ItemsItem>();
                script.Set(shopItems[indexItem]);
                currentListManiac.Add(shopItems[indexItem]);
                itemsListManiac.Add(script);
                indexItem++;
            }

            prefabManiac.SetActiveSafe(false);
        }

        /// <summary>
        /// Looks up the item config through the first reward's customId. The shown price comes from
        /// the caller, not from data.price.
        /// </summary>
        public void ShowDialog(ShopItem data, int price)
        {       
            var reward = data.rewards.FirstMatch();
            var dialogItem = Profile.Inst.value.Config.Items[reward.customId];         

            dialogTitle.text = dialogItem.title;
            dialogItemArt.sprite2D = MainResourcesCollection.GetItem_Icon(dialogItem, true);
            dialogPriceLabel.text = price.ToString();

            panelDialog.SetActiveSafe(true);
        }

        public void DialogAccept(ShopItem data, Vector3 localPositionNumeric)
        {
            var reward = data.rewards.FirstMatch();
            var dialogItem = Profile.Inst.value.Config.Items[reward.customId];
            AudioManager.Play("menu_click");
            // On failure, VerifyBuyItem plays an error sound and opens the need-gold popup. The
            // confirmation panel stays open and no animation runs.
            if (ShopController.VerifyBuyItem(data))
            {
                AudioManager.Play("reward_click");
                ShopController.BuyItem(data);
                panelDialog.SetActiveSafe(false);                
                // Objects come from a pool and are reused, which is why the finish handler below
                // is added only once.
                var animElement = numericAnimation.GetObject();
                animElement.GetComponent<UILabel>().text = "+" + reward.amount;
                animElement.transform.localPosition = localPositionNumeric;
                animElement.transform.Find("Star").GetComponent<UI2DSprite>().sprite2D = MainResourcesCollection.GetItem_Icon(dialogItem.id, dialogItem.role);
                var numericTween = animElement.GetComponent<TweenPosition>();
                if( numericTween != null)
                {
                    // The label starts 50 units up and 40 units left of the given position and
                    // rises 250 units.
                    numericTween.from = animElement.transform.localPosition + Vector3.up * 50 + Vector3.right * -40;
                    numericTween.to = numericTween.from + Vector3.up * 250;
            
                    // Without this check, every purchase would add another deactivation handler to
                    // the same pooled tween.
                    if (numericTween.onFinished.Count == 0)
                    {
                        EventDelegate.Add(numericTween.onFinished, () =>
                        {
                            animElement.SetActiveSafe(false);
                        });
                    }
                    GalvaroTweensAnimator.PlayFormStart(numericTween);
                }         
            
                var numericTweenAlpha = animElement.GetComponent<TweenAlpha>();
                if(numericTweenAlpha != null)
                {
                    GalvaroTweensAnimator.PlayFormStart(numericTweenAlpha);
                }
            }
        }

        /// <summary>
        /// Closes the panel without buying.
        /// </summary>
        public void DialogDecline()
        {
            panelDialog.SetActiveSafe(false);
        }
    }
}
