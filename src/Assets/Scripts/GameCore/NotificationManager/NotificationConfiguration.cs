/*
 * Creates the notification centers once and starts local notifications. Initialize does nothing
 * after its first call. That first call builds the singleton, whose constructor creates both
 * centers on NotificationManager.Instance. It then routes UTNotifications click events to the
 * manager and initializes the plugin. Only after that does it run each center's Init.
 */
using Assets.Scripts.GameCore.NotificationManager.NotificationCenter;

namespace Assets.Scripts.GameCore.NotificationManager
{
    public class NotificationConfiguration
    {
        private static NotificationConfiguration instance;

        private SpecialOfferNotificationCenter specialOfferNotificationCenter;
        private UpgradesNotificationCenter upgradesNotificationCenter;

        private NotificationConfiguration()
        {
            StartUp();
        }

        public static void Initialize()
        {
            if (instance!=null) return;
            
            instance = new NotificationConfiguration();
            UTNotifications.Manager.Instance.OnNotificationClicked += NotificationManager.Instance.OnClickedNotification;
            UTNotifications.Manager.Instance.Initialize(true, 0);
            // Runs after the plugin's Initialize call, so anything the centers schedule right away
            // goes to an initialized manager.
            instance.specialOfferNotificationCenter.Init();
            instance.upgradesNotificationCenter.Init();
        }

        private void StartUp()
        {
            specialOfferNotificationCenter = new SpecialOfferNotificationCenter(NotificationManager.Instance);
            upgradesNotificationCenter = new UpgradesNotificationCenter(NotificationManager.Instance);
        }
    }
}
