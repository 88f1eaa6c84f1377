/*
 * Shows and handles the two ways to get more spins when the player has none: buying a spin pack or
 * watching a rewarded video. ActivateButtons always shows the purchase button, but shows the video
 * button only after the configured delay since the last video reward. The video reward time is
 * stored under a PlayerPrefs key and read back later for that delay check. Both paths first check
 * network reachability and show an error popup when offline.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class TotemsBuy : MonoBehaviour
{
	[SerializeField] private GameObject spinsForVideoBtn;
	[SerializeField] private GameObject spinsForMoneyBtn;

	[SerializeField] private Text spinsForVideoTxt;
	[SerializeField] private Text spinsForMoneyTxt;

	[SerializeField] private Text spinsForVideoAmount;
	[SerializeField] private Text spinsForMoneyAmount;

	[SerializeField] public PopUp messagePopup;

	private const InAppController.InAppItem buyItem = InAppController.InAppItem.SpinsPack1;

	public void ActivateButtons ()
	{
		SetMoneyButton();

		if (RewardedVideoAvailable())
		{
			SetVideoButton();
		}
	}

	public void HideButtons ()
	{
		spinsForVideoBtn.SetActive(false);
		spinsForMoneyBtn.SetActive(false);
	}

	void SetVideoButton ()
	{
		spinsForVideoTxt.text = LanguageManager.Instance.GetTextValue("info_VideoWatch");
		spinsForVideoAmount.text = "+"+ Singleton<ServerConfig>.Instance.Config.Ads.VideoSpinsCount;
		spinsForVideoBtn.SetActive(true);
	}

	void SetMoneyButton ()
	{
		string buyPrice;

		// Offline, the default price string is shown in place of the store's localized price.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			buyPrice = Singleton<InAppController>.Instance.GetItemInfo(buyItem).DefaultPriceString;
		}
		else
		{
			buyPrice = Singleton<InAppController>.Instance.GetItemInfo(buyItem).LocalizedPriceString;
		}
			
		spinsForMoneyTxt.text = buyPrice;
		spinsForMoneyAmount.text = "+"+ Singleton<ServerConfig>.Instance.Config.Shop.SpinsPack1;
		spinsForMoneyBtn.SetActive(true);
	}

	public void BuySpins ()
	{
		if (!CheckForInternet(true)) { return; }
		ShopManager.Instance.BuyItem(buyItem, AfterBuy);
	}

	/// <summary>
	/// Shows a popup for success or for failure. A cancelled purchase shows nothing.
	/// </summary>
	private void AfterBuy(bool success, bool canceled)
	{
		if (success)
		{
			MapWindow.Instance.ShowPurchasePopup(true);
		}
		else if (!canceled)
		{
			MapWindow.Instance.ShowPurchasePopup(false);
		}
	}

    public void ShowRewardedAd()
    {
        if (!CheckForInternet(false))
        {
            return;
        }

        Singleton<AdsController>.Instance.ShowVideoAd((loaded, success) =>
        {
            if (loaded)
            {
                // A video that loaded but did not finish gives no reward.
                if (success)
                    AfterVideo(true);				
            }
            else if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // If no ad loaded while online, spins are still granted, followed by the no-video
                // message.
                AfterVideo(false);
            }
            else
            {
                AfterNoInternet();
            }

            // Records success only when the video both loaded and completed.
            Singleton<AnalyticsController>.Instance.RegisterResourceForVideo("Spins", loaded && success);
        });
    }
	
	void AfterVideo (bool videoShown)
	{
		PlayerData.Instance.SpinsCount += Singleton<ServerConfig>.Instance.Config.Ads.VideoSpinsCount;
		// Stores the server time of this reward. RewardedVideoAvailable measures the cooldown from
		// it.
		PlayerPrefsUtils.SetDateTime("TLVT_", Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime);
		PlayerPrefs.Save();

		if (!videoShown) { NoVideo(); }
	}

	void NoVideo()
	{
		string msgNoVideo = LanguageManager.Instance.GetTextValue("info_VideoRewardNoAd");
		messagePopup.PopupInfo(msgNoVideo, "Sorry");
	}
	void AfterNoInternet ()
	{
		string msg = LanguageManager.Instance.GetTextValue("util_NoInternet");
		messagePopup.PopupInfo(msg, LanguageManager.Instance.GetTextValue("util_error"));
	}
	bool CheckForInternet (bool prices)
	{
		string msg;
		if (prices) { msg = LanguageManager.Instance.GetTextValue("util_NoInternetPrices"); }
		else { msg = LanguageManager.Instance.GetTextValue("util_NoInternet"); }

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MapWindow.Instance._messagePopup.PopupInfo(msg, LanguageManager.Instance.GetTextValue("util_error"));
			return false;
		}
		return true;
	}

	bool RewardedVideoAvailable ()
	{
		DateTime lastTime = PlayerPrefsUtils.GetDateTime("TLVT_");
		TimeSpan sinceLastVideo = Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime.Subtract(lastTime);
		// The video button is allowed only when strictly more than VideoSpinsDelay seconds have
		// passed since the stored time.
		return sinceLastVideo.TotalSeconds > Singleton<ServerConfig>.Instance.Config.Ads.VideoSpinsDelay;
	}
}
