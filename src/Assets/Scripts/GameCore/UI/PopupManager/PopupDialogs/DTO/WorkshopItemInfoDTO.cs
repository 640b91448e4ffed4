/*
 * Plain data holder wrapping a single settable ItemData value.
 */
using GameCore.Common.Game.Items;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class WorkShopItemInfoDTO
    {
        public ItemData ItemData { get; set; }
    }
}
