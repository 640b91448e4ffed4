// Stand-in for UTNotifications' Manager (local notifications). There is no device notification centre:
// scheduled notifications are kept until cancelled and printed when scheduled; none is ever shown or clicked.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class Manager
    {
        static Manager instance;

        readonly Dictionary<int, ReceivedNotification> scheduled = new Dictionary<int, ReceivedNotification>();

        public static Manager Instance
        {
            get { return instance ?? (instance = new Manager()); }
        }

        /// <summary>Raised when the user opens a notification; nothing on this host raises it.</summary>
        public event Action<ReceivedNotification> OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0)
        {
            return true;
        }

        /// <summary>Replaces a notification already scheduled under the same id.</summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, object buttons = null)
        {
            scheduled[id] = new ReceivedNotification(title, text, id, userData);
            Console.Out.WriteLine("[Notification] #" + id + " in " + triggerInSeconds + " s: " + title + " / " + text);
        }

        public void CancelNotification(int id)
        {
            scheduled.Remove(id);
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
