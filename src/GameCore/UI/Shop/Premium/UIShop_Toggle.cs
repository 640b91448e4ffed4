/*
 * One check-mark row in the premium shop's benefit list: a toggle sprite and a localized message
 * whose height UIShop_Premium uses to stack the rows.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.UI.Shop.LimitOffer;
using I2.Loc;
using GameCore.Tools;

namespace GameCore.UI.Shop.Premium
{
    public class UIShop_Toggle : MonoBehaviour
    {
        public UI2DSprite toggle;
        public UILabel message;

        /// <summary>
        /// Translates the term mes and inserts bonus only when the text has a placeholder. "+{0}%
        /// exp" with 20 becomes "+20% exp"; text without a slot is used as it is.
        /// </summary>
        public void SetMessage(string mes, int bonus)
        {
            var loalMessage = I2.Loc.LocalizationManager.GetTranslation(mes);
            if (StringTools.HasPlaceholder(loalMessage))
                message.text = string.Format(loalMessage, bonus);
            else
                message.text = loalMessage;
        }

        /// <summary>
        /// Half the label's current height in pixels.
        /// </summary>
        public int GetHalfHeight { get { return message.height / 2; } }
    }
}
