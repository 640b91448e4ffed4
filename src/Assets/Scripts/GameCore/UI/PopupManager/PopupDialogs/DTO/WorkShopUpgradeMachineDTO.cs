/*
 * Pairs a required Role with an IWorkbench reference; no behaviour.
 */
using GameCore.Data;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class WorkShopUpgradeMachineDTO
    {
        public Role PlayerRole { get; set; }
        public IWorkbench Workbench { get; set; }
    }
}
