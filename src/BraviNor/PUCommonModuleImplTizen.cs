/*
 * Answers app queries on Tizen through P/Invoke into the native library icecatpu. The OS version
 * and device name are always empty. Locales get hyphens replaced by underscores, so LocaleToShort
 * reads the same form as on Android. The mail client receives only the recipient and subject. Only
 * Facebook has a Tizen app id.
 */
using System;
using System.Runtime.InteropServices;


namespace BraviNor
{
	public class PUCommonModuleImplTizen : IPUCommonModuleImpl
	{
		#region P/Invokes

		[DllImport("icecatpu", EntryPoint = "tizenGetAppVersion")]
		static extern string tizenGetAppVersion();


		[DllImport("icecatpu", EntryPoint = "tizenGetDeviceLocale")]
		static extern string tizenGetDeviceLocale();


		[DllImport("icecatpu", EntryPoint = "tizenOpenAppPage")]
		static extern void tizenOpenAppPage(string appUri);


		[DllImport("icecatpu", EntryPoint = "tizenOpenMailClient")]
		static extern void tizenOpenMailClient(string recepient, string subject);


		[DllImport("icecatpu", EntryPoint = "tizenIsAppInstalled")]
		static extern bool tizenIsAppInstalled(string appId);
		#endregion
		

		#region IPUCommonModuleImpl implementation

		public string GetAppVersionString()
		{
			return tizenGetAppVersion();
		}


		public string GetDeviceLocale()
		{
			return tizenGetDeviceLocale().Replace("-", "_");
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
			tizenOpenAppPage(appUri);	
		}


		public void OpenMailClient(string recepient, string subject, string text)
		{
			// The text argument is not forwarded, because the native entry point takes only the
			// recipient and subject.
			tizenOpenMailClient(recepient, subject);
		}


		public bool IsAppInstalled(string appId)
		{
			return tizenIsAppInstalled(appId);
		}


		public string GetAppId(AppIds appId)
		{
			// Any value other than Facebook returns null, which makes the enum overload of
			// IsAppInstalled report false.
			switch (appId)
			{
				case AppIds.Facebook: return "com.facebook.tizen";
			}
			return null;
		}

		#endregion
	}
}
