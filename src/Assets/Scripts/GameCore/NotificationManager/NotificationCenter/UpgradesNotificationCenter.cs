/*
 * Schedules a local notification for each running upgrade, timed to when it finishes. Init
 * subscribes once to UpgradesController's update signal and runs an immediate pass. Every pass
 * cancels all four upgrade codes. It then sends one notification per non-null, active,
 * not-yet-ready upgrade with time left. Sends use offset 0, so the notification id depends only on
 * the code.
 */
using GameCore.Common;
using GameCore.Data;
using GameCore.Net.Rest;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GameCore.NotificationManager.NotificationCenter
{
    public class UpgradesNotificationCenter : NotificationCenterBase
    {
        /// <summary>
        /// These codes are cancelled on every pass. The list must cover every code
        /// GetUpgradeNotificationCode can return, or a stale notification for a missing code would
        /// stay scheduled.
        /// </summary>
        private readonly NotificationCode[] upgradeCodes =
        {
            NotificationCode.LevelUpgraded,
            NotificationCode.SkillReceived,
            NotificationCode.ItemUpgraded,
            NotificationCode.WorkbenchUprgaded
        };

        private bool _inited;

        public UpgradesNotificationCenter(INotificationManager notificationManager) : base(notificationManager)
        {
            notificationManager.OnClicked += OnNotificationClicked;
        }

        public override void Init()
        {
            // Returns without setting _inited when there is no profile, so a later call can still
            // subscribe.
            if (Profile.Inst.value == null) return;
            if (_inited)
                return;
            _inited = true;
            UpgradesController.Inst.UpgradesUpdated.Listen(UpdateUpgradesNotifications);
            UpdateUpgradesNotifications();
        }

        protected override void CancelObsoleteNotification()
        {
            foreach (var code in upgradeCodes)
                notificationManager.Cancel(code);
        }

        private void UpdateUpgradesNotifications()
        {
            CancelObsoleteNotification();
            var upgrades = new List<IUpgrade>(Profile.Inst.value.Upgrades.GetAll());

            foreach (var upgrade in upgrades)
            {
                if (upgrade == null) continue;
                if (!upgrade.IsActive.value) continue;
                if (upgrade.IsReady.value) continue;
                // The raw Type value is cast to UpgradeType; an unmapped type throws
                // NotImplementedException, which ends the pass before the remaining upgrades are
                // handled.
                var code = GetUpgradeNotificationCode((UpgradeType) upgrade.Type.value);
                // A negative code is skipped. For example, an upgrade with 3600 seconds left is
                // sent as 3600, and NotificationManager then moves that delay into daytime hours.
                if ((int) code >= 0 && upgrade.TimeLeft.value > 0) notificationManager.Send(upgrade.TimeLeft.value, code);
            }
        }

        private NotificationCode GetUpgradeNotificationCode(UpgradeType type)
        {
            switch (type)
            {
                case UpgradeType.CharacterLevelUpgradeType:
                    return NotificationCode.LevelUpgraded;
                case UpgradeType.CharacterSkillUpgradeType:
                    return NotificationCode.SkillReceived;
                case UpgradeType.ItemLevelUpgradeType:
                    return NotificationCode.ItemUpgraded;
                // Both workbench upgrade types share one notification code.
                case UpgradeType.WorkbenchWeightUpgradeType:
                case UpgradeType.WorkbenchSpeedUpgradeType:
                    return NotificationCode.WorkbenchUprgaded;
                default:
                    throw new NotImplementedException("No notification code for upgrade type: " + type);
            }
        }

        public void OnNotificationClicked(NotificationCode code)
        {
        }
    }
}
