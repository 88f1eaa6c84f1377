/*
 * Schedules, cancels and reads local notifications on Android by calling static methods of a Java
 * notifications module through Unity interop. Every call builds a fresh AndroidJavaClass for that
 * module. A launch from a notification is detected through an integer extra on the activity's
 * launch intent, read under the key notificationId. Registration needs no work here.
 */
using System.Collections.Generic;
using UnityEngine;


namespace BraviNor
{
	public class PUNotificationsModuleImplAndroid : IPUNotificationsModuleImpl
	{
		#region Constants
		private const string NotificationIdKey = "notificationId";

		private static string notificationModuleClass = "com.bravinor.pu.NotificationsModule";

		private static string activityClassName = "com.androidnative.AndroidNativeBridge";
		private static string activityHolderClassName = "com.unity3d.player.UnityPlayer";

		#endregion


		#region IPUNotificationsModuleImpl implementation

		public void RegisterForNotifications()
		{
		}


		public void ScheduleNotification(int notificationId, long delay, string title, string message)
		{
			var colors = (Color32)Color.green;
			// Packs the channels into a 24-bit RGB integer. For green (0,255,0) this gives 0*65536
			// + 255*256 + 0 = 65280.
			var color = colors.r * 256 * 256 + colors.g * 256 + colors.b;
			// The caller's delay is multiplied by 1000 before it is passed. The message string is
			// passed twice, and the activity class name is passed last.
			GetModuleAndroidClass().CallStatic("ScheduleNotification", notificationId, delay * 1000, title, message, message, 0, 0, 0, "app_icon", "notify_icon_small", color, activityClassName);
		}


		public void CancelNotification(int notificationId)
		{
			GetModuleAndroidClass().CallStatic("CancelNotification", notificationId);
		}


		public void CancelAllNotifications(List<int> possibleNotificationIds)
		{
			// Sends one cancel per listed id. An empty list sends nothing.
			foreach (var id in possibleNotificationIds)
			{
				GetModuleAndroidClass().CallStatic("CancelNotification", id);
			}
		}


		public int GetStartedNotificationId()
		{
			var unityPlayer = new AndroidJavaClass(activityHolderClassName);
			var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			var launchIntent = currentActivity.Call<AndroidJavaObject>("getIntent");
			// getIntExtra returns the default 0 when the extra is absent, so 0 means the app was
			// not opened from a notification.
			var id = launchIntent.Call<int>("getIntExtra", new object[] {NotificationIdKey, 0});
			// The extra is removed only for a positive id, so a later read of the same intent
			// returns 0 and the notification is not handled twice.
			if (id > 0) {
				launchIntent.Call("removeExtra", new object[] {NotificationIdKey});
			}

			return id;
		}

		#endregion


		#region Private methods

		private AndroidJavaClass GetModuleAndroidClass()	
		{
			return new AndroidJavaClass(notificationModuleClass);
		}

		#endregion
	}
}
