/*
 * Runs the shop scene: it sets the title, keeps the coin counter text in step with PlayerData,
 * spawns coin objects whose count is saved in PlayerPrefs, and picks which popup to show once the
 * screen brightens. Awake registers the static Instance and the coin update handler, Start hooks
 * the window close events and the last chance event, and OnDestroy removes them. Leaving goes
 * through a fade, then ExitShop unloads the Shop scene, brightens, maps the shop window name back
 * to the window it was opened from, and may load Map.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Bravinor;
using UnityEngine.Advertisements;

public class ShopWindow : MonoBehaviour {

    [SerializeField] GameObject shopBtn;
    [SerializeField] GameObject waitPanel;
    [SerializeField] public PopUp _messagePopup;
    [SerializeField] private OfferPopup _offerPopup;
    public StarterPackPopup starterPackPopup;
    [SerializeField] Text _titleText;
    [SerializeField] Text _shopButtonText;
    [SerializeField] Transform coinsContainer;
    [SerializeField] GameObject coinPrefab;
    [SerializeField] GameObject coinBoom;
    [SerializeField] GameObject starterPackButton;
    [SerializeField] DeveloperPanel _developerPanel;

    public bool _develop = false;

    /// <summary>
    /// Cap on the saved coin count; at or above it, SpawnCoins creates nothing.
    /// </summary>
    [SerializeField]
    private int maxCoins = 4;
    /// <summary>
    /// Minimum number of seconds of server time between two additions of coins.
    /// </summary>
    [SerializeField]
    private int coinsSpawnDelay = 3600;
    /// <summary>
    /// coinsStart and coinsEnd bound the random positions of spawned coins in the coin container's
    /// local space.
    /// </summary>
    [SerializeField]
    Vector2 coinsStart = Vector2.zero;
    [SerializeField]
    Vector2 coinsEnd = Vector2.zero;

    public static ShopWindow Instance;
    public GameObject developerButton;

    List<ShopItem> _itemsList = new List<ShopItem>();

    public void Awake()
    {
        Instance = this;
        // Passing true also collects ShopItem components on inactive children.
        _itemsList.AddRange(GetComponentsInChildren<ShopItem>(true));

        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
    }
	
	void Start () {
        WindowManager.Instance.OnShopWindowFromGameClose.AddListener(OnExitButtonClick);
        WindowManager.Instance.OnShopWindowFromLevelClose.AddListener(OnExitButtonClick);
        WindowManager.Instance.OnShopWindowFromMapClose.AddListener(OnExitButtonClick);

        // Removed again in OnDestroy with the same method, so the event does not keep calling a
        // destroyed popup.
        ShopManager.Instance.onShowLastChance += starterPackPopup.ShowLastChance;
        developerButton.SetActive(BuildTypeSettings.Instance.developerBuild);

        _titleText.text = LanguageManager.Instance.GetTextValue("shop_Title");
        SpawnCoins();
        UpdateShopButton();
        
        // The popup choice waits for the brighten to finish. A shop offer that is available and
        // not yet shown is shown once, marked as shown and applied to every item's texts;
        // otherwise the starter pack last chance popup is asked to show.
        ScreenLock.Instance.BrightenScreen(() =>
        {
            if (OfferController.Instance.ShopOfferAvailable() && !OfferController.Instance.ShopOfferShown())
            {
                _offerPopup.ShowShopOffer();
                OfferController.Instance.SetShownShopOffer();
                OnEnableOffer();
            }
            else
                starterPackPopup.ShowLastChance();
        });
    }

    public void OnDestroy()
    {
        ShopManager.Instance.onShowLastChance -= starterPackPopup.ShowLastChance;
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
        // RemoveAllListeners clears every listener on these events, not only the ones this window
        // added in Start.
        WindowManager.Instance.OnShopWindowFromGameClose.RemoveAllListeners();
        WindowManager.Instance.OnShopWindowFromLevelClose.RemoveAllListeners();
        WindowManager.Instance.OnShopWindowFromMapClose.RemoveAllListeners();
    }

    public void OnApplicationFocus(bool hasFocus)
    {
    }

    public void OnExitButtonClick()
    {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        // ExitShop runs only after the fade to full cover completes.
        ScreenLock.Instance.FadeScreen(ExitShop);
    }

    void ExitShop()
    {
        SceneManager.SetActiveScene(SceneManager.GetActiveScene());
        SceneManager.UnloadSceneAsync("Shop");
        ScreenLock.Instance.BrightenScreen();
        // Returns to the window the shop was opened from; any other current window name is left
        // unchanged.
        if (WindowManager.Instance.GetCurrentWindow() == WindowName.SHOP_WINDOW_FROM_GAME)
            WindowManager.Instance.SetCurrentWindow(WindowName.GAME_WINDOW);
        else if (WindowManager.Instance.GetCurrentWindow() == WindowName.SHOP_WINDOW_FROM_LEVEL)
            WindowManager.Instance.SetCurrentWindow(WindowName.LEVEL_WINDOW);
        else if (WindowManager.Instance.GetCurrentWindow() == WindowName.SHOP_WINDOW_FROM_MAP)
            WindowManager.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);

        CheckForOtherScenes();
    }

    void CheckForOtherScenes()
    {
        if (SceneManager.sceneCount < 2)
            SceneManager.LoadSceneAsync("Map");
    }

    public void SpawnCoinsDeveloper()
    {
        // The flag stays set, so every later SpawnCoins call on this window also uses a random
        // starting count.
        _develop = true;
        SpawnCoins();
    }

    public void CoinRemoveShine()
    {
        // Spawns the burst at the shop button, shrinks it, parents it to the button and copies the
        // button's layer.
        GameObject boom = Instantiate(coinBoom, Vector2.zero, Quaternion.identity);
        boom.transform.position = shopBtn.transform.position;
        boom.transform.localScale = new Vector2(0.03f, 0.03f);
        boom.transform.parent = shopBtn.transform;
        boom.layer = shopBtn.layer;
    }

    public void SpawnCoins()
    {
        // Reads -1 when no count has been saved yet.
        int coinsCount = PlayerPrefs.GetInt("ShopCoinsCount_", -1);

        // Example with maxCoins 4: the integer Random.Range(2, 4) gives 2 or 3, so the count
        // becomes 2 or 1.
        if (_develop)
            coinsCount = maxCoins - UnityEngine.Random.Range(2, maxCoins);

        // At or above the cap, nothing is spawned, not even the coins already saved.
        if (coinsCount < maxCoins)
        {
            Vector2 pos;

            int newCoins = 0;

            // Coins are added only if more than coinsSpawnDelay seconds of server time have passed
            // since the last addition. Example: stored count 1 and maxCoins 4 give diff 3, and the
            // integer Random.Range(1, 3) returns 1 or 2, so newCoins never reaches diff.
            if ((ConsoleUtils.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("ShopCoinsLastAdded_")).TotalSeconds > coinsSpawnDelay)
            {
                int diff = (maxCoins - coinsCount);
                newCoins = UnityEngine.Random.Range(diff / 2, diff);
            }
            
            // Recreates objects for the saved count plus the new coins each time this runs.
            for (int i = 0; i < coinsCount + newCoins; i++)
            {
                pos = new Vector2(UnityEngine.Random.Range(coinsStart.x, coinsEnd.x), UnityEngine.Random.Range(coinsStart.y, coinsEnd.y));
                GameObject coin = Instantiate(coinPrefab, Vector2.zero, Quaternion.identity);
                coin.transform.SetParent(coinsContainer);
                coin.transform.localPosition = pos;
                coin.transform.localScale = Vector3.one;
                // Each coin gets the shop button transform, and its shine starts at once.
                coin.GetComponent<ShopCoinRemove>().shopBtnTransform = shopBtn.transform;
                coin.GetComponent<ShopCoinShine>().StartShine();
            }

            PlayerPrefs.SetInt("ShopCoinsCount_", coinsCount + newCoins);

            // The timestamp moves only when coins were added, so the delay counts from the last
            // real addition.
            if(newCoins != 0)
                PlayerPrefsUtils.SetDateTime("ShopCoinsLastAdded_", ConsoleUtils.Instance.ServerTime);
        }
    }

    public void UpdateShopButton()
    {
        _shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

    public void OnDisableOffer()
    {
        foreach (ShopItem item in _itemsList)
        {
            item.OnDisableOffer();
        }
    }

    public void OnEnableOffer()
    {
        foreach(ShopItem item in _itemsList)
        {
            item.SetOfferTexts();
        }
    }

    public void OnEnableOfferDevelop()
    {
        foreach(ShopItem item in _itemsList)
        {
            item.SetOfferTexts();
        }
    }

    public void OnStarterPackButtonClick()
    {
        // Squashes the button and tweens it back once, then opens the starter pack popup and
        // records the store opening; the click sound plays at once, before the tween ends.
        LeanTween.scaleY(starterPackButton, 0.97f, 0.1f).setLoopPingPong(1).setOnComplete(() => {
            starterPackPopup.Show();
            AnalyticsController.Instance.RegisterOpenStore("Starter", "Shop");
        });

        AudioController.Instance.PlaySound(SoundType.ButtonClick);
    }

    public void OnDeveloperButtonClick()
    {
        _developerPanel.gameObject.SetActive(true);
    }

    public void ActivateWaitPanel()
    {
        waitPanel.SetActive(true);
        // Uses the special lock, so ordinary Deactivate calls, such as those at the end of a fade,
        // leave input blocked until DeactivateWaitPanel runs.
        ScreenLock.Instance.Activate(true);
    }

    public void DeactivateWaitPanel()
    {
        waitPanel.SetActive(false);
        ScreenLock.Instance.Deactivate(true);
    }

    public void ShowPurchasePopup(bool success)
    {
        if (success)
            AudioController.Instance.PlaySound(SoundType.ShopBuy);

        // Success selects the purchase sound and the success text keys; failure selects the error
        // keys.
        _messagePopup.PopupInfo(LanguageManager.Instance.GetTextValue(success ? "info_PurchaseSuccess" : "info_PurchaseFail"), LanguageManager.Instance.GetTextValue(success ? "message_Title" : "util_error"), null, null, false, true);
    }

    public bool CheckForInternet()
    {
        // Shows the no-internet message and returns false when no network is reachable; otherwise
        // returns true without showing anything.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // no internet connection
            _messagePopup.PopupInfo(
                LanguageManager.Instance.GetTextValue("util_NoInternetPrices"),
                LanguageManager.Instance.GetTextValue("util_error"), null, null, false, false);
            return false;
        }
        return true;
    }
}
