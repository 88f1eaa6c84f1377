using System.Collections.Generic;

namespace BraviNor
{
    /// <summary>
    /// Notifications on iOS do nothing here; GetStartedNotificationId always reports 0, meaning no
    /// notification started the app.
    /// </summary>
    public class PUNotificationsModuleImpliOS : IPUNotificationsModuleImpl
    {
        private const string NotificationIdKey = "notificationId";
    
        public PUNotificationsModuleImpliOS()
        {
        }

        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(int notificationId, long delay, string title, string message)
        {
        }

        public void CancelNotification(int notificationId)
        {
        }

        public void CancelAllNotifications(List<int> possibleNotificationIds)
        {
        }

        public int GetStartedNotificationId()
        {
            return 0;
        }
    }
}
