/*
 * What each platform's notifications module implements; PUNotificationsModule forwards to it.
 */
using System.Collections.Generic;


namespace BraviNor
{
	public interface IPUNotificationsModuleImpl
	{
		void RegisterForNotifications();
		void ScheduleNotification(int notificationId, long delay, string title, string message);
		void CancelNotification(int notificationId);
		void CancelAllNotifications(List<int> possibleNotificationIds);
		int GetStartedNotificationId();
	}
}
