/*
 * Holds an IUpgrade and an UpgradeGroup together as two settable properties.
 */
using GameCore.Data;
using GameCore.Net.Rest;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class OtherProgressResearchDTO
    {
        public IUpgrade NextUpgrade { get; set; }
        public UpgradeGroup UpgradeGroup { get; set; }
    }
}
