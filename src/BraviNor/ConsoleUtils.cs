/*
 * Reports the first launch and in-app purchases to a remote analytics service, asks that service
 * to validate purchase receipts, and supplies the time value other controllers read. Awake checks
 * a PlayerPrefs key to decide whether this is the first launch and stores the launch date. Start,
 * which Unity runs after Awake, then sends the first-launch report when auto-registration is on.
 * Every request URL is built with string.Format from the app id, platform, locale, version, build
 * type and user id, taken from other singletons. ServerTime returns the device's local clock, and
 * the lives, notification and reward timers all measure elapsed time against it.
 */
using UnityEngine;
using System;
using System.Collections;
using BraviNor;

namespace Bravinor
{
    public class ConsoleUtils : Singleton<ConsoleUtils>
    {



        /// <summary>
        /// Placeholder order must match the argument order at each call. For example, {5} is the
        /// user id in the first-launch report but the item name in the purchase report.
        /// </summary>
        private const string FirstLaunchUrl = "https://stats.example/services/analytics/reg_start.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&userid={5}";
        private const string InAppPurchaseUrl = "https://stats.example/services/analytics/reg_pay2.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&item={5}&sum={6}&userid={7}";
        private const string ServerTimeUrl = "https://stats.example/services/util/time.php";
        private const string PurchaseValidateUrl = "https://stats.example/services/util/validate_pay.php?app={0}&platform={1}";


        public int appId = 0;

        public bool autoRegisterFirstLaunch = true;

        /// <summary>
        /// Only the presence of this key marks that the game has run before, not its value. The
        /// date key holds the local time of the first launch.
        /// </summary>
        public string firstLaunchPrefsKey = "first_launch";
        public string firstLaunchDatePrefsKey = "first_launch_date";
        /// <summary>
        /// Seconds between time refreshes, 10 × 60 = 600. RefreshServerTime copies this value into
        /// refreshTimer when a request starts.
        /// </summary>
        public int refreshTimeSeconds = 10 * 60;


        public bool IsFirstLaunch { get; private set; }
        /// <summary>
        /// Returns DateTime.Now, so every timer built on ServerTime follows the device clock.
        /// </summary>
        public DateTime ServerTime { get { return DateTime.Now; } }
        public System.DateTime LocalTime { get; private set; }
        private float refreshTimer = 0;




        // Use this for initialization
        void Awake()
        {

            // Awake runs before any Start, so IsFirstLaunch is settled before Start reads it.
            // Writing the key at once sends every later launch to the else branch.
            if (!PlayerPrefs.HasKey(firstLaunchPrefsKey))
            {
                IsFirstLaunch = true;
                PlayerPrefs.SetInt(firstLaunchPrefsKey, 1);
                PlayerPrefsUtils.SetDateTime(firstLaunchDatePrefsKey, System.DateTime.Now);
            }
            else
            {
                IsFirstLaunch = false;
            }

        }

        void Start()
        {
            if (IsFirstLaunch && autoRegisterFirstLaunch)
            {
                RegisterFirstLaunch();
            }
        }

        // Update is called once per frame
        void Update()
        {
         
        }

        protected void OnApplicationPause(bool paused)
        {
           
        }



        public void RegisterFirstLaunch()
        {
            // The request is created and left to run; its response is never read.
            string url = string.Format(FirstLaunchUrl, appId, BuildConfigurator.Instance.Common.PlatformId, PlatformUtils.Common.GetDeviceLocale(), PlatformUtils.Common.GetAppVersionString(), BuildConfigurator.Instance.CurrentBuildType.ToString(), PlayerData.Instance.UserId);
            WWW req = new WWW(url);
        }

        public void RegisterInApp(string item, int sum, string receipt, string signature)
        {
            string url = string.Format(InAppPurchaseUrl, appId, BuildConfigurator.Instance.Common.PlatformId, PlatformUtils.Common.GetDeviceLocale(), PlatformUtils.Common.GetAppVersionString(), BuildConfigurator.Instance.CurrentBuildType.ToString(), item, sum, PlayerData.Instance.UserId);
            WWWForm form = new WWWForm();
            // Receipt and signature are posted as form fields only when they are non-empty.
            if (!String.IsNullOrEmpty(receipt))
            {
                form.AddField("rec", receipt);
            }
            if (!String.IsNullOrEmpty(signature))
            {
                form.AddField("sign", signature);
            }
            WWW req = new WWW(url, form);
        }

        /// <summary>
        /// Валидация in-app покупки
        /// </summary>
        /// <param name="receipt">ID чека</param>
        /// <param name="signature">Подпись</param>
        /// <param name="resultCallback">Метод, который принимает bool результат</param>
        public IEnumerator ValidatePurchase(string receipt, string signature, System.Action<bool> resultCallback)
        {
            // Run this with StartCoroutine; it yields until the POST completes.
            string purchaseValidateUrl = string.Format(PurchaseValidateUrl, appId, BuildConfigurator.Instance.Common.PlatformId);
            WWWForm form = new WWWForm();
            if (!String.IsNullOrEmpty(receipt))
            {
                form.AddField("rec", receipt);
            }
            if (!String.IsNullOrEmpty(signature))
            {
                form.AddField("sign", signature);
            }
            WWW www = new WWW(purchaseValidateUrl, form);
            yield return www;
            // The callback gets true only when the body is exactly "1". On a network error it is
            // not called at all, so a caller must not block waiting on it.
            if (string.IsNullOrEmpty(www.error))
            {
                if (resultCallback != null)
                {
                    resultCallback(www.text == "1");
                }
                yield break;
            }
        }

        private IEnumerator RefreshServerTime(bool firstTime)
        {
            refreshTimer = refreshTimeSeconds;
            WWW www = new WWW(ServerTimeUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // The body is parsed as a 64-bit integer. A non-numeric body or a network error
                // changes nothing except refreshTimer.
                long n = -1;
                bool parsed = Int64.TryParse(www.text, out n);
                if (parsed)
                {
                    yield break;
                }
            }
        }





    }


}
