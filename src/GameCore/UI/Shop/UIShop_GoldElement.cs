using GameCore.Common.AudioSystem;
using GameCore.UI;
using Prime31;
using System;
using UnityEngine;
using GameCore.Common;
using GameCore.Data;
using GameCore.Tools;
using I2.Loc;


namespace GameCore.UI.Shop
{
    /// <summary>
    /// One premium-currency pack tile in the shop grid. Init fills it from store data, wires the
    /// buy button and sets the header label.
    /// </summary>
    public class UIShop_GoldElement : MonoBehaviour
    {
        private ActionLabel _actionLabel = ActionLabel.None;

        public enum ActionLabel
        {
            BlueLabel,
            RedLabel,
            None
        }

        private const int stepPosX = 565;
        private const int stepPosY = -465;

        // Смещение блока магазина среди страниц
        private const int FirstPosX = -504;
        private const int FirstPosY = 180;
        
        public UI2DSprite goldIcon;
        public UILabel priceLabel;
        public UILabel titleLabel;

        public GameObject priceNotLoaded;

        public GameObject RedHeader;
        public GameObject BlueHeader;

        public UIButton btnBuy;
        
        [NonSerialized]
        public PurchaseDataCollector.ProductDataShop currentData;

        /// <summary>
        /// These grid cursors are static, so every tile shares them. Call ResetPos before laying
        /// out a fresh set, or new tiles continue from where the last layout stopped.
        /// </summary>
        private static int goldElementX = 0;
        private static int goldElementY = 0;
        
        public static void ResetPos()
        {
            goldElementY = 0;
            goldElementX = 0;
        }

        /// <summary>
        /// Places the tile in the current cell, then advances. There are three tiles per row. For
        /// example, the 4th call lands at (-504, 180 - 465 = -285).
        /// </summary>
        public void SetNextPos()
        {
            transform.localPosition = new Vector3(FirstPosX + stepPosX * goldElementX, FirstPosY + stepPosY * goldElementY);
            ++goldElementX;
            if (goldElementX == 3)
            {
                goldElementX = 0;
                ++goldElementY;
            }
        }

        public void Init(PurchaseDataCollector.ProductDataShop data, ActionLabel actionLabel = ActionLabel.None)
        {
            // A null product hides the tile and leaves currentData and the button handler as they
            // were.
            if (data == null)
            {
                ReactiveUI.SetActiveSafe(gameObject, false);
                return;
            }

            currentData = data;
            ReactiveUI.SetActiveSafe(gameObject, true);

            priceLabel.text = string.Empty;
            titleLabel.text = string.Empty;

            titleLabel.text = currentData.goldCount.AddApostrophe();

            // Cleared first so calling Init again replaces the handler instead of stacking a
            // second purchase on one tap.
            btnBuy.onClick.Clear();
            btnBuy.onClick.Add(new EventDelegate(() =>
            {
                UILogList.Log("BUY = " + data.id,UILogList.Tag.Purchase,true);
                AudioManager.Play("menu_click");

                IAPModule_v02.PurchaseProduct(data.id, string.Empty, !ActionManager.Instance.PaymentsOn);
            } ));

            UpdatePriceLabel();

            // Applied last, after the price. Passing no label hides both headers.
            Label = actionLabel;
        }

        /// <summary>
        /// Write-only. Red and Blue are mutually exclusive, and None hides both.
        /// </summary>
        public ActionLabel Label
        {
            set
            {
                switch (value)
                {
                    case ActionLabel.BlueLabel:
                    case ActionLabel.RedLabel:
                    {
                        RedHeader.SetActiveSafe(value == ActionLabel.RedLabel);
                        BlueHeader.SetActive(value == ActionLabel.BlueLabel);
                    }
                        break;
                    case ActionLabel.None:
                    {
                        BlueHeader.SetActiveSafe(false);
                        RedHeader.SetActiveSafe(false);
                    }
                        break;
                }
            }
        }

        /// <summary>
        /// The price is shown only when store data exists for this id, a currency code is set and
        /// the price is nonzero. Otherwise the not-loaded placeholder is shown.
        /// </summary>
        void UpdatePriceLabel()
        {
            if (currentData == null)
            {
                return;
            }

            PurchaseDataCollector.ProductData data = PurchaseDataCollector.GetData(currentData.id);
            // currency_code is read from the type, not from this product, so when it is empty
            // every tile shows the placeholder.
            if (data == null || string.IsNullOrEmpty(PurchaseDataCollector.ProductData.currency_code) || data.price == 0)
            {
                priceLabel.text = string.Empty;
                priceNotLoaded.SetActive(true);
                return;
            }

            Log.Write("UIShopGold_Item: set with monitor data, price = {0}, id = {1}, str = {2}", currentData.price, currentData.id, data.GetPrice());
			priceLabel.text = data.GetPrice();
            priceNotLoaded.SetActive(false);
        }
    }
}
