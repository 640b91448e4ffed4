/*
 * Pairs an ISpecialOffer with its Shop_SpecialOffer.ShopOfferData image data; no logic.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class PopupSpecialOfferDTO
    {
        public ISpecialOffer Offer { get; set; }
        public Shop_SpecialOffer.ShopOfferData Image { get; set; }
    }
}
