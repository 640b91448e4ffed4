/*
 * Fills one upgrade row of the workshop popup for either workbench speed or capacity. Init reads
 * the config entries for the bench's current level and the next one, writes the level texts and
 * price, and hides the buy controls when there is no next level. It then binds one click handler.
 * If no workshop upgrade is running, the handler buys the current level entry, starts the upgrade
 * and runs the caller's callback. Otherwise it opens a progress popup describing the upgrade this
 * row would start.
 */
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Data;
using ProfileModel = GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using ModestTree;
using System;
using UnityEngine;

namespace GameCore.UI.Shop
{
    /// <summary>
    /// One row of the upgrade popup, for either speed or capacity, showing the current and next
    /// level and the buy button.
    /// </summary>
    public class UIWorkShop_SelectMachineUpgrade : MonoBehaviour
    {
        [Header("Текстовые поля", order = 1)]
        [SerializeField]
        private UILabel currentUpgrade;

        [SerializeField]
        private UILabel nextUpgrade;

        [Header("поле улучшения", order = 1)]
        [SerializeField]
        private GameObject upgradeGM;

        [Header("Кнопки", order = 1)]
        [SerializeField]
        public UIButton btnUpgrade;

        [Header(" ", order = 1)]
        [SerializeField]
        private UI2DSprite backGround;

        [Header("Спрайты", order = 1)]
        [SerializeField]
        private Sprite survivorBg;

        [SerializeField]
        private Sprite maniacBg;

        /// <summary>
        /// The current level's config entry. Each Init replaces it, and the click handler passes it
        /// to the purchase.
        /// </summary>
        IUpgradable _upgradable;

        /// <summary>
        /// The action runs only after a successful purchase has started the upgrade; the parent
        /// popup uses it to close itself.
        /// </summary>
        public void Init(Role role, IWorkbench workbench, MachineUpgrade state, Action action)
        {
            var isManiac = (role == Role.Maniac);
            backGround.sprite2D = !isManiac ? survivorBg : maniacBg;
            // This maps the row kind to the upgrade type that UpgradesController starts for this
            // workbench.
            var currentState = state == MachineUpgrade.Speed ? UpgradeType.WorkbenchSpeedUpgradeType : UpgradeType.WorkbenchWeightUpgradeType;
            // The grey tag opens each next-level line, and "[FFFFFF]" is passed as format argument
            // {0} so the template can switch colour there.
            string color = "[B9B9B9]";
            UIUniversalButton uiUniversalButton = btnUpgrade.GetComponent<UIUniversalButton>();
            WorkbenchLevel value;
            bool isMaxLevel;

            if (state == MachineUpgrade.Speed)
            {
                // A missing next level leaves value null, which marks the bench as at maximum
                // level.
                Config.Inst.WorkbenchSpeedLevels.TryGetValue((workbench.SpeedLevel.value + 1), out value);
                isMaxLevel = value == null;

                var currentValue = Config.Inst.WorkbenchSpeedLevels[workbench.SpeedLevel.value];

                var currentSpeed = UII2Localize.Inst.GetLocalization("Workhouse_MachineUpgrade_speedMachine");
                // The next-level text shows the gain over the current level: a next value of 140
                // against a current 130 displays 10. It is left empty at maximum level.
                nextUpgrade.text = value == null ? string.Empty :
                    string.Format(color + UII2Localize.Inst.GetLocalization("Workhouse_MachineUpgrade_upgradeSpeedMachine"), "[FFFFFF]", (value.value - currentValue.value));
                // Speed levels appear to be stored as a percentage, so a stored 130 is shown as
                // +30.
                currentUpgrade.text = string.Format(currentSpeed, (currentValue.value - 100));
                // The button shows the Silver of the current level entry, which is also the object
                // handed to the purchase.
                uiUniversalButton.SetContent("Workshop_UpgradeWith", currentValue.Silver + string.Empty);
                _upgradable = currentValue;
                
            }
            else
            {
                Config.Inst.WorkbenchWeightLevels.TryGetValue((workbench.WeightLevel.value + 1), out value);
                isMaxLevel = value == null;

                var currentWeightValue = Config.Inst.WorkbenchWeightLevels[workbench.WeightLevel.value];

                var currentWeig = UII2Localize.Inst.GetLocalization("Workhouse_MachineUpgrade_weightMachine");

                nextUpgrade.text = value == null ? string.Empty :
                   string.Format(color + UII2Localize.Inst.GetLocalization("Workhouse_MachineUpgrade_upgradeWeightMachine"), "[FFFFFF]", (value.value - currentWeightValue.value));

                // Unlike speed, capacity shows the stored value as is, with no 100 subtracted.
                currentUpgrade.text = string.Format(currentWeig, (currentWeightValue.value));
                uiUniversalButton.SetContent("Workshop_UpgradeWith", currentWeightValue.Silver + string.Empty);
                _upgradable = currentWeightValue;
               
            }
            // At maximum level both the next-level block and the buy button are hidden.
            upgradeGM.SetActive(!isMaxLevel);
            btnUpgrade.SetActiveSafe(!isMaxLevel);

            // Cleared first so that re-initialising the row does not stack click handlers.
            btnUpgrade.onClick.Clear();
            btnUpgrade.onClick.Add(new EventDelegate(() =>

            {
                // isMaxLevel is captured when Init runs, so a later click uses the state from that
                // moment.
                if (isMaxLevel)
                {
                    GameCore.Common.AudioSystem.AudioManager.Play("menu_blocked");
                    return;
                }
                var upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
                // A Data value of 0 is taken as no workbench upgrade in progress, so a purchase
                // can start; otherwise the popup for the running upgrade is shown.
                if (upgrade.Data.value == 0)
                {
                    // On success, the upgrade is started for this workbench's id with the type
                    // chosen above, and then the caller's action runs.
                    PurchaseController.Inst.PurchaseUpgrade(_upgradable,() =>
                    {
                        UpgradesController.Inst.StartUpgrade(currentState, workbench.Id);
                        action.Invoke();
                    });
                }
                else
                {
                    // This takes the current level entry for the row's kind, the same entry that
                    // would be purchased.
                    var config = Config.Inst;
                    var upgradeLevel = (state == MachineUpgrade.Speed) ?
                        config.WorkbenchSpeedLevels[workbench.SpeedLevel.value] :
                        config.WorkbenchWeightLevels[workbench.WeightLevel.value];

                    var currentState1 = state == MachineUpgrade.Speed ? UpgradeType.WorkbenchSpeedUpgradeType : UpgradeType.WorkbenchWeightUpgradeType;

                    // The upgrade this row would start is described here with upgradeTime
                    // multiplied by 60 and the same Silver price. An upgradeTime of 5 gives 300.
                    PopupManager.Instance.InitializeDialog<UIOtherProgressResearch>(
                       PopupType.Unique,
                       PriorityOfPopupDialog.Normal
                       , dto: new OtherProgressResearchDTO() { NextUpgrade = ProfileModel.Upgrade.Create(currentState1, workbench.Id, upgradeLevel.upgradeTime * 60, upgradeLevel.Silver), UpgradeGroup = UpgradeGroup.WorkshopUpgradeGroup });
                }
            }));
        }
    }
}
