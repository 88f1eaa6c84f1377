/*
 * Schedules and cancels Tizen local notifications through P/Invoke into icecatpu. Notification ids
 * are sent to native code as decimal strings. The started-notification id comes back as a plain
 * int. Cancelling everything means cancelling each listed id in turn. Registration needs no work
 * here.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;


namespace BraviNor
{
	public class PUNotificationsModuleImplTizen : IPUNotificationsModuleImpl
	{
		#region P/Invokes
		
		[DllImport ("icecatpu", EntryPoint = "tizenScheduleNotification")]
		static extern void tizenScheduleNotification(string bundleId, string id, string title, string message, int delay);


		[DllImport ("icecatpu", EntryPoint = "tizenCancelNotification")]
		static extern void tizenCancelNotification(string id);


		[DllImport ("icecatpu", EntryPoint = "tizenGetStartedNotificationId")]
		static extern int tizenGetStartedNotificationId();

		#endregion
		

		#region IPUNotificationsModuleImpl implementation

		public void RegisterForNotifications()
		{
		}


		/// <summary>
		/// The id is sent as a string, and the long delay is cast to int. A delay outside the int
		/// range does not arrive unchanged.
		/// </summary>
		public void ScheduleNotification(int notificationId, long delay, string title, string message)
		{
			// Schedule
			tizenScheduleNotification(string.Empty, notificationId.ToString(), title, message, (int)delay);
		}


		public void CancelNotification(int notificationId)
		{
			tizenCancelNotification(notificationId.ToString());
		}


		public void CancelAllNotifications(List<int> possibleNotificationIds)
		{
			// Sends one native cancel per listed id. An empty list sends nothing.
			foreach (var ID in possibleNotificationIds)
			{
				tizenCancelNotification(ID.ToString());
			}
		}


		/// <summary>
		/// The native value is returned without conversion.
		/// </summary>
		public int GetStartedNotificationId()
		{
			return tizenGetStartedNotificationId();
		}

		#endregion
	}
}
