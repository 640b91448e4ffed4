using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.UI.Shop
{
    /// <summary>
    /// One secondary-currency pack tile, paid for with premium currency.
    /// </summary>
    public class UIShop_SilverElement : MonoBehaviour
    {
        public enum ActionLabel
        {
            BlueLabel,
            RedLabel,
            None
        }

        /// <summary>
        /// -10 marks a tile that has not been initialised. Taps are ignored until Init sets a real
        /// id.
        /// </summary>
        int silverProductId = -10;

        public UI2DSprite goldIcon;
        public UILabel priceLabel;
        public UILabel titleLabel;

        public GameObject priceNotLoaded;

        public GameObject RedHeader;
        public GameObject BlueHeader;

        public UIButton btnBuy;
        
        int goldPrice;

        /// <summary>
        /// The handler is bound once and reads goldPrice and silverProductId at tap time, so
        /// re-running Init needs no rebinding.
        /// </summary>
        private void Awake()
        {
            btnBuy.onClick.Add(new EventDelegate(() =>
            {
                if (silverProductId == -10) return;
                // The server call is made only from inside the callback handed to PurchaseForGold.
                PurchaseController.Inst.PurchaseForGold( goldPrice, () => {
                    RestClient.Inst.CallBuySilver( silverProductId );
                });
            } ));
        }

        public void Init(SilverProduct product, Sprite icon)
        {
			// priceLabel keeps the price. titleLabel is overwritten on the next line with the
			// amount of secondary currency.
			titleLabel.text = priceLabel.text = product.GoldPrice.ToString().AddApostrophe();
            titleLabel.text = product.Silver.ToString().AddApostrophe();

            goldPrice = (int)product.GoldPrice;
            silverProductId = product.Id;

            goldIcon.sprite2D = icon;
        }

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
    }
}
