/*
 * Singleton wrapper over UTNotifications that schedules and cancels local notifications keyed by
 * NotificationCode, and dispatches their clicks. A notification id is the code's integer value
 * plus an optional offset. Send and Cancel compute it the same way, so a caller can cancel what it
 * scheduled. Send raises every delay to at least one hour and moves it into the daytime window. It
 * then looks up localized texts and stores the code name as user data. OnClickedNotification
 * parses that name back and raises OnClicked.
 */
using System;
using System.Collections.Generic;
using GameCore.UI;

namespace Assets.Scripts.GameCore.NotificationManager
{
    public class NotificationManager : INotificationManager
    {
        private static readonly NotificationManager instance = new NotificationManager();

        /// <summary>
        /// Bounds of the daytime window, parsed by TimeSpan.Parse as hours and minutes; both ends
        /// are inclusive.
        /// </summary>
        public const string MorningTime = "8:00";
        public const string NightTime = "21:00";

        private NotificationManager() { }

        public static NotificationManager Instance { get { return instance; } }

        public event Action<NotificationCode> OnClicked;

        public void Cancel(int id)
        {
            UTNotifications.Manager.Instance.CancelNotification(id);
        }

        public void CancelAll()
        {
            UTNotifications.Manager.Instance.CancelAllNotifications();
        }

        /// <summary>
        /// A code with value N and offset 3 cancels id N+3, matching what Send scheduled.
        /// </summary>
        public void Cancel(NotificationCode code, int rangeParametr = 0)
        {
            Cancel((int)code + rangeParametr);
        }

        /// <summary>
        /// Delays under an hour become one hour first. At 22:30 a 2-hour delay lands at 00:30,
        /// before 8:00 on that date, so it moves to 8:00 that day, 9.5 hours from now. At 20:30 a
        /// 2-hour delay lands at 22:30, after 21:00, so it moves to 8:00 the next day, 11.5 hours
        /// from now.
        /// </summary>
        private void ModifyDelay(ref TimeSpan delay)
        {
            if (delay.TotalHours < 1)
            {
                delay = TimeSpan.FromHours(1);
            }
            var morningTimeOfDay = TimeSpan.Parse(MorningTime);
            var NightTimeOfDay = TimeSpan.Parse(NightTime);
            var now = DateTime.Now;
            var notificationTime = now + delay;

            if (notificationTime.TimeOfDay >= morningTimeOfDay && notificationTime.TimeOfDay <= NightTimeOfDay)
                return;

            var newNotificationTime = notificationTime.Date + morningTimeOfDay;
            if (notificationTime.TimeOfDay > NightTimeOfDay)
            {
                newNotificationTime = newNotificationTime.AddDays(1);
            }
            delay = newNotificationTime - now;
        }

        private string GetLocalization(StringResourceType stringResourceType, NotificationCode code)
        {
            // Looks up the key N_<code>_<Title or Message> first and falls back to N_<Title or
            // Message> when that result is empty.
            var result = UII2Localize.Inst.GetLocalization(string.Format("N_{0}_{1}", Enum.GetName(typeof (NotificationCode), code),
                    Enum.GetName(typeof (StringResourceType), stringResourceType)));

            if (string.IsNullOrEmpty(result))
                return
                    UII2Localize.Inst.GetLocalization(string.Format("N_{0}",
                        Enum.GetName(typeof (StringResourceType), stringResourceType)));

            return result;
        }

        public void Send(int seconds, NotificationCode code, int rangeParametr = 0)
        {
            var delay = TimeSpan.FromSeconds(seconds);
            ModifyDelay(ref delay);

            // The delay is floored to whole seconds, and the code name goes into user data under
            // code for OnClickedNotification.
            UTNotifications.Manager.Instance.ScheduleNotification((int)Math.Floor(delay.TotalSeconds),GetLocalization(StringResourceType.Title, code),
                GetLocalization(StringResourceType.Message, code), (int)code + rangeParametr, new Dictionary<string, string> { { "code", code.ToString() } }, null, -1, null);
        }

        public void OnClickedNotification(UTNotifications.ReceivedNotification notification)
        {
            if (notification.userData == null) return;
            if (!notification.userData.ContainsKey("code")) return;
            // Enum.Parse throws if the stored name is not a NotificationCode member.
            var code = (NotificationCode)Enum.Parse(typeof (NotificationCode), notification.userData["code"]);
            if (OnClicked != null)
            {
                OnClicked(code);
            }
        }

    }
}
