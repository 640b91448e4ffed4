/*
 * Plain data holder with a single settable IWorkbench reference.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class SpeedItemUpDTO
    {
        public IWorkbench Workbench { get; set; }
    }
}
