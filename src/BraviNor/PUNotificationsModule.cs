/*
 * Gives the game one entry point for local notifications. The constructor creates the
 * implementation of the running platform (Android, iOS, else the Editor one), and every method
 * forwards its arguments unchanged. Scheduling, cancelling and reading the id of the launching
 * notification therefore follow that module's rules, including how the delay is converted.
 */
using System.Collections.Generic;


namespace BraviNor
{
	public class PUNotificationsModule
	{
		#region Constructor

		public PUNotificationsModule()
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
				notificationsModuleImpl = new PUNotificationsModuleImplAndroid();
			else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				notificationsModuleImpl = new PUNotificationsModuleImpliOS();
			else
				notificationsModuleImpl = new PUNotificationsModuleImplEditor();
		}

		#endregion


		#region Public methods

		public void RegisterForNotifications()
		{
			notificationsModuleImpl.RegisterForNotifications();
		}


		public void ScheduleNotification(int notificationId, long delay, string title, string message)
		{
			notificationsModuleImpl.ScheduleNotification(notificationId, delay, title, message);
		}


		public void CancelNotification(int notificationId)
		{
			notificationsModuleImpl.CancelNotification(notificationId);
		}


		public void CancelAllNotifications(List<int> possibleNotificationIds)
		{
			notificationsModuleImpl.CancelAllNotifications(possibleNotificationIds);
		}


		/// <summary>
		/// The value is returned as given. The "none" value depends on the implementation: 0 on
		/// Android, -1 in the editor.
		/// </summary>
		public int GetStartedNotificationId()
		{
			return notificationsModuleImpl.GetStartedNotificationId();
		}

		#endregion


		#region Private fields

		private IPUNotificationsModuleImpl notificationsModuleImpl;

		#endregion
	}
}
