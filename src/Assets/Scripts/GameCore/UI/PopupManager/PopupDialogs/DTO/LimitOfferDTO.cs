/*
 * Plain data holder with a single settable ISpecialOffer reference.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class LimitOfferDTO
    {
        public ISpecialOffer SpecialOffer { get; set; }
    }
}
