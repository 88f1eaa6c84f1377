using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    /// <summary>
    /// iOS implementation of the common platform helpers, backed by native functions linked into
    /// the app binary.
    /// </summary>
    public class PUCommonModuleImpliOS : IPUCommonModuleImpl
    {
        [DllImport("__Internal", EntryPoint = "iosGetAppVersion")]
        private static extern string iosGetAppVersion();

        [DllImport("__Internal", EntryPoint = "iosGetDeviceLocale")]
        private static extern string iosGetDeviceLocale();

        [DllImport("__Internal", EntryPoint = "iosIsAppInstalled")]
        private static extern bool iosIsAppInstalled(string appId);

        public PUCommonModuleImpliOS()
        {
        }

        public string GetAppVersionString()
        {
            return iosGetAppVersion();
        }

        public string GetDeviceLocale()
        {
            // Locale comes back with a hyphen separator and is returned with an underscore, so
            // "en-US" becomes "en_US".
            return iosGetDeviceLocale().Replace("-", "_");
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
            Application.OpenURL(appUri);
        }
    
        public void OpenMailClient(string recepient, string subject, string text)
        {
            // EscapeURL encodes spaces as "+", which mail clients keep literally in a mailto body,
            // so they are swapped for "%20".
            Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", recepient, WWW.EscapeURL(subject).Replace("+", "%20"), WWW.EscapeURL(text).Replace("+", "%20")));
        }
    
        public bool IsAppInstalled(string appId)
        {
            return iosIsAppInstalled(appId);
        }
    
        /// <summary>
        /// Returns a URL scheme rather than a store id; callers get null for any app not listed
        /// here.
        /// </summary>
        public string GetAppId(AppIds appId)
        {
            switch(appId)
            {
                case AppIds.Facebook:
                    return "fb://";
                case AppIds.Twitter:
                    return "twitter://";
                case AppIds.VK:
                    return "vk://";
            }
            return null;
        }
    }
}
