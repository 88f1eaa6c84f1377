/*
 * Shows one of four offer or reward notices in a single popup: the three-stars offer, a double
 * reward, bonus time or a shop offer. Each Show method turns on its own image and fills the title
 * and text from localized strings and server values. All but the shop offer also store a callback
 * that runs when the popup is closed. OnDisable hides every image and drops the callback, so each
 * showing starts clean.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class OfferPopup : PopupBase {
    [SerializeField] private GameObject ThreeStarsOfferImage;
    [SerializeField] private GameObject DoubleRewardImage;
    [SerializeField] private GameObject BonusTimeImage;
    [SerializeField] private GameObject ShopOfferImage;

    [SerializeField] private Text infoText;
    [SerializeField] private Text titleText;

    private Action callback;

    public void ShowDoubleReward(bool before, Action callbackIn) {
        callback = callbackIn;
        if(before) {
            ThreeStarsOfferImage.SetActive(true);
            var cfg = ServerConfig.Instance.Config.ThreeStarsOffer;
            // The localized text is formatted with the number of levels to complete, and then the
            // offer time, taken as seconds, is appended.
            infoText.text = string.Format(LanguageManager.Instance.GetTextValue("info_OfferThreeStarsText"), cfg.LevelsToComplete) + TimeFormatter.GetFormattedTime(TimeSpan.FromSeconds(ServerConfig.Instance.Config.ThreeStarsOffer.OfferTime));
            titleText.text = LanguageManager.Instance.GetTextValue("info_OfferThreeStarsTitle");
        }
        else {
            DoubleRewardImage.SetActive(true);
            infoText.text = LanguageManager.Instance.GetTextValue("info_CrystalDoubleRewardGet");
            titleText.text = LanguageManager.Instance.GetTextValue("util_congrats");
        }
        Appear();
    }

    public void ShowBonusTime(Action callbackIn) {
        callback = callbackIn;
        BonusTimeImage.SetActive(true);
        infoText.text = string.Format(LanguageManager.Instance.GetTextValue("info_CrystalBonusTimeGet"), ServerConfig.Instance.Config.Common.BonusCrystallTime);
        titleText.text = LanguageManager.Instance.GetTextValue("util_congrats");
        // Records that the bonus-time notice has been shown.
        PlayerPrefs.SetInt("BonusTimeCrystalShown", 1);
        Appear();
    }


    /// <summary>
    /// This stores no callback, so closing runs whichever callback is still set, which is none
    /// after OnDisable has cleared it.
    /// </summary>
    public void ShowShopOffer(){
        ShopOfferImage.SetActive(true);
        // OfferTime is divided by 3600 before formatting, so 7200 gives 2.
        infoText.text = string.Format(LanguageManager.Instance.GetTextValue("shop_DoubleOfferText"), ServerConfig.Instance.Config.ShopOffer.OfferTime / 3600);
        titleText.text = LanguageManager.Instance.GetTextValue("shop_DoubleOfferTitle");
        Appear();
    }

    public void OnCloseClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        // The callback runs before Disappear starts.
        if(callback != null)
            callback();
        Disappear();
    }

    public void OnEnable() {
        // The current window is set here on enable, not in each Show method.
        WindowManager.Instance.SetCurrentWindow(WindowName.OFFER_PANEL);
        WindowManager.Instance.OnOfferPanelClose.AddListener(this.OnCloseClick);
    }

    public void OnDisable() {
        WindowManager.Instance.OnOfferPanelClose.RemoveAllListeners();
        ThreeStarsOfferImage.SetActive(false);
        DoubleRewardImage.SetActive(false);
        BonusTimeImage.SetActive(false);
        ShopOfferImage.SetActive(false);
        callback = null;
    }
}
