/*
 * Base for classes that schedule local notifications through a shared INotificationManager.
 * Subclasses set up their triggers in Init and clear their own earlier notifications in
 * CancelObsoleteNotification.
 */
namespace Assets.Scripts.GameCore.NotificationManager.NotificationCenter
{
    public abstract class NotificationCenterBase
    {
        protected INotificationManager notificationManager;

        public NotificationCenterBase(INotificationManager notificationManager)
        {
            this.notificationManager = notificationManager;
        }

        public abstract void Init();

        protected abstract void CancelObsoleteNotification();
    }
}
