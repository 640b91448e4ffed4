/*
 * Plain data holder with a single settable ICharacter reference.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class HelpReferenceDTO
    {
        public ICharacter Character { get; set; }
    }
}
