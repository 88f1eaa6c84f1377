/*
 * Gives the game one entry point for app and device queries. The constructor creates the
 * implementation of the running platform (Android, iOS, else the Editor one), and each public
 * method forwards to it. Two values are derived here
 * rather than by the implementation: an integer version built from the version string, and a short
 * language code picked from the device locale. A null appId mapping makes the enum overload of
 * IsAppInstalled report false.
 */
using System;


namespace BraviNor
{
	public class PUCommonModule
	{
		#region Constructor

		public PUCommonModule()
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
				commonModuleImpl = new PUCommonModuleImplAndroid();
			else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				commonModuleImpl = new PUCommonModuleImpliOS();
			else
				commonModuleImpl = new PUCommonModuleImplEditor();
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Dots are stripped before parsing, so "1.2.3" becomes 123. Note that "1.10" and "11.0"
		/// both become 110. Any non-digit left in the string makes TryParse fail, and the method
		/// returns -1.
		/// </summary>
		public int GetAppVersionNumber()
		{
			int res = -1;
			if (int.TryParse(GetAppVersionString().Replace(".", string.Empty), out res)) {
				return res;
			}
			return -1;
		}


		public string GetAppVersionString()
		{
			return commonModuleImpl.GetAppVersionString();
		}


		public string GetDeviceLocale()
		{
			return commonModuleImpl.GetDeviceLocale();
		}


		public string GetDeviceOSVersion()
		{
			return commonModuleImpl.GetDeviceOSVersion();
		}


		public string GetDeviceFullName()
		{
			return commonModuleImpl.GetDeviceFullName();
		}


		public string GetDeviceShortLocale()
		{
			return LocaleToShort();
		}


		public void OpenAppPageInStore(string appUri)
		{
			commonModuleImpl.OpenAppPageInStore(appUri);
		}


		public void OpenMailClient(string recepient, string subject, string text)
		{
			commonModuleImpl.OpenMailClient(recepient, subject, text);
		}


		public bool IsAppInstalled(string appId)
		{
			return commonModuleImpl.IsAppInstalled(appId);
		}


		/// <summary>
		/// The enum is first mapped to a platform package id. If the mapping is null, the method
		/// returns false without querying.
		/// </summary>
		public bool IsAppInstalled(AppIds appId)
		{
			var appIdStr = commonModuleImpl.GetAppId(appId);
			if (appIdStr != null) {
				return IsAppInstalled(appIdStr);
			}
			return false;
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Substring(0, 2) throws for a locale shorter than two characters. Languages not listed
		/// fall back to "en".
		/// </summary>
		private string LocaleToShort()
		{
			var locale = GetDeviceLocale();
			var lang = locale.Substring(0, 2);
			switch (lang)
			{
				case "ru": return "ru";
				case "en": return "en";
				case "de": return "de";
				case "es": return "es";
				case "fr": return "fr";
				case "hi": return "hi";
				case "it": return "it";
				case "tr": return "tr";
				case "iw": return "iw";
				case "ja": return "ja";
				case "ko": return "ko";
				case "nl": return "nl";
				case "pt":
					// Contains searches the whole lower-cased tag. So "pt_BR" yields "pt-rBR",
					// while "pt_PT" yields "pt".
					return locale.ToLower().Contains("br") ? "pt-rBR" : "pt";
				default: return "en";
			}
		}

		#endregion


		#region Private fields

		private IPUCommonModuleImpl commonModuleImpl;

		#endregion
	}
}
