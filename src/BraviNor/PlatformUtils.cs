/*
 * Creates each module on first access to its property and returns that same instance afterwards.
 * As a result, the whole game shares one common module and one notifications module.
 */
using UnityEngine;


namespace BraviNor
{
	public class PlatformUtils
	{
		#region Public properties

		public static PUCommonModule Common {
			get {
				if (commonModule == null) {
					commonModule = new PUCommonModule();
				}
				return commonModule;
			}
		}


		public static PUNotificationsModule Notifications {
			get {
				if (notificationsModule == null) {
					notificationsModule = new PUNotificationsModule();
				}
				return notificationsModule;
			}
		}

		#endregion


		#region Private properties

		private static PUCommonModule commonModule;
		private static PUNotificationsModule notificationsModule;
		
		#endregion
	}
}
