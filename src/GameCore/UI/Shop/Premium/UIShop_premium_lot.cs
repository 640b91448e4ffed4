/*
 * Holds a premium purchase lot's button and its price display, which UIShop_Premium.Init wires and
 * fills.
 */
using UnityEngine;
using GameCore.UI.Common;

namespace GameCore.UI.Shop.Premium
{
    public class UIShop_premium_lot : MonoBehaviour
    {
        public UIButton btn;

        public UIUniversalButton UniversalButton;
    }
}
