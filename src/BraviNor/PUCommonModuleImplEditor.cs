/*
 * Returns fixed values without calling any device API. The version is "1.0", the locale is
 * "ru_RU", the OS and device names are empty, URL and mail requests are only logged, and no app is
 * reported as installed.
 */
using UnityEngine;


namespace BraviNor
{
	public class PUCommonModuleImplEditor : IPUCommonModuleImpl
	{
		#region IPUCommonModuleImpl implementation

		public string GetAppVersionString()
		{
			// PUCommonModule.GetAppVersionNumber turns this into 10.
			return "1.0";
		}


		public string GetDeviceLocale()
		{
			// LocaleToShort maps this value to "ru".
			return "ru_RU";
		}


		public string GetDeviceOSVersion()
		{
			return string.Empty;
		}


		public string GetDeviceFullName()
		{
			return string.Empty;
		}


		public void OpenAppPageInStore(string appUri)
		{
			Debug.Log("Opened App Store " + appUri);
		}


		public void OpenMailClient(string recepient, string subject, string text)
		{
			Debug.Log("Opened Mail Client with recepient " + recepient + ", subject " + subject + ", text " + text);
		}


		public bool IsAppInstalled(string appId)
		{
			return false;
		}


		public string GetAppId(AppIds appId)
		{
			// Because this is null, PUCommonModule.IsAppInstalled(AppIds) returns false before it
			// reaches IsAppInstalled(string).
			return null;
		}

		#endregion
	}
}
