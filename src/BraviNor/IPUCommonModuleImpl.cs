/*
 * What each platform's common module implements; PUCommonModule forwards to it.
 */


namespace BraviNor
{
	public interface IPUCommonModuleImpl
	{
		string GetAppVersionString();
		string GetDeviceLocale();
		string GetDeviceOSVersion();
		string GetDeviceFullName();
		void OpenAppPageInStore(string appUri);
		void OpenMailClient(string recepient, string subject, string text);
		bool IsAppInstalled(string appId);
		string GetAppId(AppIds appId);
	}
}
