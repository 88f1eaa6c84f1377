/*
 * Starter pack offer. Show fills the pack contents and prices from the server config and the
 * store, slides the panel in, and stores the first time the pack was shown. Buying needs network
 * access; when offline, an error goes to the map or shop message popup and this panel closes.
 * After a purchase attempt the user did not cancel, the panel slides out and then the map or shop
 * window shows its purchase result popup. The close callback from Show runs from OnDisable, after
 * the slide-out deactivates the object.
 */
using System;
using Bravinor;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class StarterPackPopup : PopupBase
{
    [SerializeField]
    private Text coinsAmountText;

    [SerializeField]
    private Text magnetAmountText;

    [SerializeField]
    private Text shuffleAmountText;

    [SerializeField]
    private Text hammerAmountText;

    [SerializeField]
    private Text reverseAmountText;

    [SerializeField]
    private Text livesAmountText;

    [SerializeField]
    private Text middleText;

    [SerializeField]
    private Text costText;

    [SerializeField]
    private Text costStrikedText;

    public const string packId = "StarterPack";
    /// <summary>
    /// The fake item's price is shown struck through next to the real one.
    /// </summary>
    private InAppController.InAppItem inAppItem = InAppController.InAppItem.StarterPack;
    private InAppController.InAppItem inAppItemFake = InAppController.InAppItem.StarterPackFake;
    private ServerConfig.BonusPackDO bonusPack;
    private Action onClose;

    public void Show(Action afterClose = null) 
    {
        onClose = afterClose;
        SetAppearance();
        Appear();

        // Only the first showing is recorded, and later calls leave the stored server time alone.
        if(!PlayerPrefsUtils. HasDateTime("StarterPackShown")) {
            PlayerPrefsUtils.SetDateTime("StarterPackShown", Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime);
        }
    }

    public void ShowLastChance() {
        // Shows only when the flag is 1 and no pack popup is pending. Setting the flag to 2 on
        // close keeps this path from showing it again.
        if(!GameStateManager.Instance.showPackPopup && PlayerPrefs.GetInt("StarterPackLastChance", 0) == 1) {
            Show(() => {
                PlayerPrefs.SetInt("StarterPackLastChance", 2);
            });
            Singleton<AnalyticsController>.Instance.RegisterOpenStore("Starter", "LastChance");
        }
    }

    public void OnEnable()
    {
        WindowManager.Instance.SetCurrentWindow(WindowName.STARTER_PACK_PANEL);
        WindowManager.Instance.OnStarterPackPanelClose.AddListener(Close);
    }

    /// <summary>
    /// Any deactivation runs onClose, including the one at the end of Disappear.
    /// </summary>
    public void OnDisable()
    {
        WindowManager.Instance.OnStarterPackPanelClose.RemoveAllListeners();
        StopAllCoroutines();
        if(onClose != null){
            onClose();
        }
    }

    private void SetAppearance()
    {
        bonusPack = Singleton<ServerConfig>.Instance.Config.GetBonusPack(packId);
        coinsAmountText.text = bonusPack.Coins.ToString();
        magnetAmountText.text = bonusPack.Magnets.ToString();
        shuffleAmountText.text = bonusPack.Shuffles.ToString();
        hammerAmountText.text = bonusPack.Hammers.ToString();
        reverseAmountText.text = bonusPack.Reverses.ToString();

        // UnlimitedLives is formatted as a short duration rather than a count.
        var livesText = TimeFormatter.GetShortFormattedTime(bonusPack.UnlimitedLives);
        livesAmountText.text = livesText;
        Debug.Log(LanguageManager.Instance.GetTextValue("starter_MidText"));
        Debug.Log(string.Format(LanguageManager.Instance.GetTextValue("starter_MidText"), livesText, bonusPack.Coins.ToString(), bonusPack.Magnets.ToString()));
        // The format arguments are {0} the lives duration, {1} coins and {2} magnets.
        middleText.text = string.Format(LanguageManager.Instance.GetTextValue("starter_MidText"), livesText, bonusPack.Coins.ToString(), bonusPack.Magnets.ToString());


        // Offline, there are no store-localized prices, so the default price strings are used.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            costText.text = Singleton<InAppController>.Instance.GetItemInfo(inAppItem).DefaultPriceString;
            costStrikedText.text = Singleton<InAppController>.Instance.GetItemInfo(inAppItemFake).DefaultPriceString;
        } else {
            costText.text = Singleton<InAppController>.Instance.GetItemInfo(inAppItem).LocalizedPriceString;
            costStrikedText.text = Singleton<InAppController>.Instance.GetItemInfo(inAppItemFake).LocalizedPriceString;
        }

    }

    public void OnCloseClick() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Close();
    }

    public void OnBuyClick()
    {
        if (CheckForInternet())
        {
            ShopManager.Instance.BuyItem(inAppItem, AfterBuy);
        }
        else
        {
            Close();
        }
        
    }


    /// <summary>
    /// A user cancel leaves the panel open so the user can retry or close it.
    /// </summary>
    private void AfterBuy(bool success, bool canceled)
    {
        if(!success && canceled) {
            return;
        }

        Disappear(()=>{
            // Runs 0.1 s after the slide-out. At that point the current window is the one
            // Disappear restored, and it decides between map and shop. A success flag shows the
            // success popup even if canceled is also set.
            LeanTween.delayedCall(0.1f, ()=>{
                if(success) {
                    if(WindowManager.Instance.GetCurrentWindow() == WindowName.MAP_WINDOW) {
                        MapWindow.Instance.ShowPurchasePopup(true);
                    } else {
                        ShopWindow.Instance.ShowPurchasePopup(true);
                    }
                } else if(!canceled) {
                    if(WindowManager.Instance.GetCurrentWindow() == WindowName.MAP_WINDOW) {
                        MapWindow.Instance.ShowPurchasePopup(false);
                    } else {
                        ShopWindow.Instance.ShowPurchasePopup(false);
                    }
                }
            });
        });
    }  

    private void Close()
    {
        Disappear();
    }

    private bool CheckForInternet()
    {
        PopUp popUp = null;
        // Picks the message popup by the active scene name: "Map" uses the map's popup, and any
        // other scene uses the shop's.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map")
        {
            popUp = MapWindow.Instance._messagePopup;
        }
        else
        {
            popUp = ShopWindow.Instance._messagePopup;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            popUp.PopupInfo(LanguageManager.Instance.GetTextValue("util_NoInternetPrices")
                , LanguageManager.Instance.GetTextValue("util_error"));
            return false;
        }
        else
        {
            return true;
        }
    }
}
