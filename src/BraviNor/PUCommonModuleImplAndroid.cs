/*
 * Answers app and device queries on Android through Unity's Java interop, reaching the running
 * activity through UnityPlayer.currentActivity. The version comes from the PackageInfo of the
 * app's own package. Locale, OS release and hardware names come from java.util.Locale and
 * android.os.Build. Store pages and mail open through Application.OpenURL. Installation checks ask
 * the PackageManager for a launch intent, and GetAppId supplies the package names for those
 * checks.
 */
using System;
using UnityEngine;


namespace BraviNor
{
	public class PUCommonModuleImplAndroid : IPUCommonModuleImpl
	{
		#region IPUCommonModuleImpl implementation

		public string GetAppVersionString()
		{
			var packageInfo = GetAndroidPackageInfo();
			return packageInfo.Get<string>("versionName");
		}


		public string GetDeviceLocale()
		{
			var androidLocale
				= new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");
			// Any hyphen becomes an underscore, so callers always see underscore-separated tags.
			// PUCommonModule.LocaleToShort depends on the first two characters being the language
			// code.
			return androidLocale.Call<string>("toString").Replace("-", "_");
		}


		public string GetDeviceOSVersion()
		{
			var versionInfo = new AndroidJavaClass("android.os.Build$VERSION");
			// Produces "Android ", then RELEASE, then SDK_INT in parentheses, with no space before
			// the parenthesis.
			return string.Format("Android {0}({1})",
				versionInfo.GetStatic<string>("RELEASE"), versionInfo.GetStatic<int>("SDK_INT").ToString());
		}


		public string GetDeviceFullName()
		{
			var deviceInfo = new AndroidJavaClass("android.os.Build");
			return string.Format("{0} {1}({2}/{3})",
				deviceInfo.GetStatic<string>("MANUFACTURER"),
				deviceInfo.GetStatic<string>("MODEL"),
				deviceInfo.GetStatic<string>("DEVICE"),
				deviceInfo.GetStatic<string>("PRODUCT"));
		}


		public void OpenAppPageInStore(string appUri)
		{
			Application.OpenURL(appUri);
		}


		public void OpenMailClient(string recepient, string subject, string text)
		{
			Application.OpenURL(
				string.Format("mailto:{0}?subject={1}&body={2}", recepient, WWW.EscapeURL(subject).Replace("+", "%20"), WWW.EscapeURL(text).Replace("+", "%20")));
		}


		public bool IsAppInstalled(string appId)
		{
			var pm = GetAndroidPackageManager();
			AndroidJavaObject launchIntent = null;
			// A Java exception from the lookup is swallowed, and launchIntent stays null, so the
			// method reports false.
			try {
				launchIntent = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", appId);
			}
			catch (Exception) {
			}
			// Both checks are needed: null when the call threw, and a zero raw pointer when the
			// wrapper holds a Java null because the package has no launch intent.
			return launchIntent != null && launchIntent.GetRawObject() != IntPtr.Zero;
		}


		/// <summary>
		/// Unlisted enum values return null, and PUCommonModule.IsAppInstalled(AppIds) turns that
		/// into false without querying the device.
		/// </summary>
		public string GetAppId(AppIds appId)
		{
			switch (appId)
			{
				case AppIds.Facebook: return "com.facebook.katana";
				case AppIds.Twitter: return "com.twitter.android";
				case AppIds.VK: return "com.vkontakte.android";
				case AppIds.Crystalux: return "com.bravinor.hex";
			}
			return null;
		}

		#endregion


		#region Private methods

		private AndroidJavaObject GetAndroidPackageManager()
		{
			var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			return activity.Call<AndroidJavaObject>("getPackageManager");
		}


		/// <summary>
		/// Looks up PackageInfo for the running package's own name with flags 0, so only the basic
		/// fields such as versionName are relied on.
		/// </summary>
		private AndroidJavaObject GetAndroidPackageInfo()
		{
			var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
			var packageName = activity.Call<string>("getPackageName");
			return packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
		}

		#endregion
	}
}
