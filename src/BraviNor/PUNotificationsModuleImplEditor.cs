/*
 * Logs each notification call through Debug.Log instead of scheduling anything.
 * GetStartedNotificationId reports that no notification started the app. The ScheduleNotification
 * log gives the id, the delay and the texts. CancelAllNotifications logs once regardless of the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;


namespace BraviNor
{
	public class PUNotificationsModuleImplEditor : IPUNotificationsModuleImpl
	{
		#region IPUNotificationsModuleImpl implementation

		public void RegisterForNotifications()
		{
			Debug.Log("Registered for notifications");
		}


		public void ScheduleNotification(int notificationId, long delay, string title, string message)
		{
			Debug.Log("Scheduled notification with id " + notificationId + " in " + delay + " s, title " + title + ", message " + message);
		}


		public void CancelNotification(int notificationId)
		{
			Debug.Log("Canceled notification with id " + notificationId);
		}


		public void CancelAllNotifications(List<int> possibleNotificationIds)
		{
			Debug.Log("Canceled all notifications");
		}


		public int GetStartedNotificationId() {
			// -1 here and 0 on Android both mean no notification, so callers should test for a
			// positive id.
			return -1;
		}

		#endregion
	}
}
