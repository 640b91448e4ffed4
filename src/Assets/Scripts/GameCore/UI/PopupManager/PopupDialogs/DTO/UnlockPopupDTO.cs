/*
 * Holds an optional character id and an optional role; either may be null.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class UnlockPopupDTO
    {
        public int? CharId { get; set; }
        public Role? PlayerRole { get; set; }
    }
}
