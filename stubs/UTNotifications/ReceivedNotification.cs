// Stand-in for UTNotifications' ReceivedNotification: a notification as scheduled, handed to click handlers.
using System.Collections.Generic;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public readonly string title;
        public readonly string text;
        public readonly int id;
        public readonly IDictionary<string, string> userData;

        public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData)
        {
            this.title = title;
            this.text = text;
            this.id = id;
            this.userData = userData;
        }
    }
}
