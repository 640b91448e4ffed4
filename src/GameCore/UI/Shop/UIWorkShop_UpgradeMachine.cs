/*
 * Runs the upgrade popup for one workbench: it shows the workbench level, the survivor or maniac
 * background, and two upgrade selectors, for speed and for weight. The popup manager assigns DTO
 * and PopupDialog; Start casts DTO to WorkShopUpgradeMachineDTO and passes its role and workbench
 * to Init. Awake subscribes to the workshop upgrade group, and the popup closes itself once a
 * workbench speed or weight upgrade becomes active, or when either selector reports a choice.
 * OnDestroy disposes that subscription.
 */
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using ModestTree;
using Galvaro.Tools;
using System;
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIWorkShop_UpgradeMachine : MonoBehaviour, IUIRootNode, IPopupDialogInfo
    {
        #region Фоны и лейблы

        [Header("Уровень", order = 1)]
        [SerializeField]
        private UILabel leveLabel;

        [Header("Улучшения", order = 1)]
        [SerializeField]
        private UIWorkShop_SelectMachineUpgrade speedUpgrade;

        [SerializeField]
        private UIWorkShop_SelectMachineUpgrade weightUpgrade;

        [Header("задний фон", order = 1)]
        [SerializeField]
        private GameObject survivorBg;

        [SerializeField]
        private GameObject maniacBg;


        #endregion Фоны и лейблы

        TweenScale ts;

        IWorkbench _workbench;

        IDisposable _upgradeSub;

        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { private get; set; }

        private void Awake()
        {
            ts = base.gameObject.GetComponent<TweenScale>();
            var upgrad = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
            // The merged value is true only while the upgrade is active and its type is one of the
            // two workbench upgrade types.
            var view = CellReactiveApi.Merge(upgrad.IsActive, upgrad.Type, (bool x, int y) => x && (y == (int)UpgradeType.WorkbenchWeightUpgradeType || y == (int)UpgradeType.WorkbenchSpeedUpgradeType));
            _upgradeSub = view.ListenUpdates(val =>
            {
                if (val == true)
                    PopupDialog.Destroy();
            });
        }

        private void OnDestroy()
        {
            if (_upgradeSub != null)
            {
                _upgradeSub.Dispose();
                _upgradeSub = null;
            }
        }

        private void Start()
        {
            // DTO must already be set to a WorkShopUpgradeMachineDTO when Start runs, or this cast
            // throws.
            Init(((WorkShopUpgradeMachineDTO)DTO).PlayerRole, ((WorkShopUpgradeMachineDTO)DTO).Workbench);
        }

        private void Init(Role role, IWorkbench workbench)
        {
            _workbench = workbench;
            var isManiac = (role == Role.Maniac);
            ReactiveUI.SetActiveSafe(survivorBg, !isManiac);
            ReactiveUI.SetActiveSafe(maniacBg, isManiac);

            speedUpgrade.Init(role, workbench, MachineUpgrade.Speed, () =>
            {
                PopupDialog.Destroy();
            });
            weightUpgrade.Init(role, workbench, MachineUpgrade.Weight, () =>
            {
                PopupDialog.Destroy();
            });

            GalvaroTweensAnimator.PlayFormStart(ts);
            
            // The level is read once here and does not update while the popup stays open.
            leveLabel.text = string.Empty + workbench.CurrentLevel.value;
        }

    }


    
}
