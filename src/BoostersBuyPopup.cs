/*
 * Shows a popup for buying one booster type with coins. Show records the booster type and whether
 * the popup came from a running game. It then gives every item that type's sprite, its price table
 * and the AddBoosters purchase callback. A purchase either opens the shop when coins run short, or
 * credits the booster, takes the coins and closes. Closing resumes the game only when the popup
 * was opened from one. While the popup is enabled, the coin label follows PlayerData's coin-change
 * event and the window manager's close event routes to Close.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BoostersBuyPopup : PopupBase {
    [SerializeField] private Text titleTxt;
    [SerializeField] private Text shopButtonText;

    [SerializeField] private Sprite reverseSprite;
    [SerializeField] private Sprite magnetSprite;
    [SerializeField] private Sprite hammerSprite;
    [SerializeField] private Sprite shuffleSprite;

    /// <summary>
    /// InitItems and AddBoosters both read this, so Show must set it before the items are built; it
    /// starts as Magnet.
    /// </summary>
    private BoosterType currentType = BoosterType.Magnet;

    [SerializeField] private List<BoostersBuyItem> items = new List<BoostersBuyItem>(3);
    /// <summary>
    /// Set by Show. It decides whether Close resumes the game and which shop window name
    /// OnShopButtonClick records.
    /// </summary>
    private bool isFromGame;

    public void Show(BoosterType type, bool fromGame = false) {
        this.currentType = type;
        this.isFromGame = fromGame;
        InitItems();
        Appear();
        WindowManager.Instance.SetCurrentWindow(WindowName.BUY_BOOSTERS_PANEL);
    }

    private void Close() {
        Disappear();
        if(this.isFromGame) {
            GameWindow.Instance.ContinueGame();
        }
    }

    /// <summary>
    /// Refreshes the label at once, so it is right before any coin change is raised.
    /// </summary>
    public void OnEnable() {
        WindowManager.Instance.OnBoosterBuyPopupClose.AddListener(this.Close);
        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
        this.UpdateShopButton();
    }

    public void OnDisable() {
        // RemoveAllListeners clears every listener on this shared close event, not only the Close
        // added in OnEnable.
        WindowManager.Instance.OnBoosterBuyPopupClose.RemoveAllListeners();
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
    }

    /// <summary>
    /// Every item gets the same sprite and cost array, because the switch depends only on
    /// currentType, and the title is rewritten once per item. With an empty list the title keeps
    /// its old text. A type outside the four cases passes a null sprite and null cost.
    /// </summary>
    private void InitItems(){
        Sprite sprite = null;
        int[] cost = null;
        var pr = ServerConfig.Instance.Config.Prices;
        foreach (var item in items) {
            switch (currentType) {
                case BoosterType.Reverse:
                    sprite = reverseSprite;
                    cost = pr.ReverseCost;
                    titleTxt.text = LanguageManager.Instance.GetTextValue("booster_rev_buy_title");
                    break;
                case BoosterType.Magnet:
                    sprite = magnetSprite;
                    cost = pr.MagnetCost;
                    titleTxt.text = LanguageManager.Instance.GetTextValue("booster_mag_buy_title");
                    break;
                case BoosterType.Hammer:
                    sprite = hammerSprite;
                    cost = pr.HammerCost;
                    titleTxt.text = LanguageManager.Instance.GetTextValue("booster_ham_buy_title");
                    break;
                case BoosterType.Shuffle:
                    sprite = shuffleSprite;
                    cost = pr.ShuffleCost;
                    titleTxt.text = LanguageManager.Instance.GetTextValue("booster_shf_buy_title");
                    break;
            }

            item.SetAppearance(sprite, cost, AddBoosters);
        }
    }

    /// <summary>
    /// amount and cost come from the item that invokes this callback. Example: with 50 coins and a
    /// cost of 80, the Blocked sound plays and the shop opens silently while this popup stays open.
    /// With 100 coins the booster count rises by amount and 80 coins are taken, leaving 20.
    /// </summary>
    private void AddBoosters(int amount, int cost) {
        if (PlayerData.Instance.CoinsCount < cost) {
            AudioController.Instance.PlaySound(SoundType.Blocked);
            this.OnShopButtonClick(true);
            return;
        }
        switch (currentType) {
            case BoosterType.Reverse:
                PlayerData.Instance.ReverseBonusCount += amount;
                PlayerData.Instance.CoinsCount -= cost;
                AnalyticsController.Instance.RegisterBuyBoosters("Reverse", amount, GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel, this.isFromGame);
                break;
            case BoosterType.Magnet:
                PlayerData.Instance.MagnetBonusCount += amount;
                PlayerData.Instance.CoinsCount -= cost;
                AnalyticsController.Instance.RegisterBuyBoosters("Magnet", amount, GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel, this.isFromGame);
                break;
            case BoosterType.Hammer:
                PlayerData.Instance.HammerBonusCount += amount;
                PlayerData.Instance.CoinsCount -= cost;
                AnalyticsController.Instance.RegisterBuyBoosters("Hammer", amount, GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel, this.isFromGame);
                break;
            case BoosterType.Shuffle:
                PlayerData.Instance.ShuffleBonusCount += amount;
                PlayerData.Instance.CoinsCount -= cost;
                AnalyticsController.Instance.RegisterBuyBoosters("Shuffle", amount, GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel, this.isFromGame);
                break;
        }
        // This runs for any type, even one outside the switch, and is followed by SendHints and
        // Close.
        AudioController.Instance.PlaySound(SoundType.ShopBuy);
        SyncController.Instance.SendHints();
        this.Close();
    }

    public void OnCloseClick(){
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        this.Close();
    }

    private void UpdateShopButton() {
        shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

    public void OnShopButtonClick() {
        OnShopButtonClick(false);
    }

    /// <summary>
    /// silent is true when AddBoosters opens the shop right after its Blocked sound, so no click
    /// sound plays on top of it.
    /// </summary>
    public void OnShopButtonClick(bool silent) {
        if(!silent)
            AudioController.Instance.PlaySound(SoundType.ButtonClick);
        WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
        AnalyticsController.Instance.RegisterOpenStore("Shop", "BuyBoosters");
        // Opened from a game, the name is SHOP_WINDOW_FROM_GAME. Otherwise an active scene named
        // Map gives SHOP_WINDOW_FROM_MAP, and any other scene gives SHOP_WINDOW_FROM_LEVEL.
        WindowManager.Instance.SetCurrentWindow(isFromGame ? WindowName.SHOP_WINDOW_FROM_GAME : UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map" ? WindowName.SHOP_WINDOW_FROM_MAP : WindowName.SHOP_WINDOW_FROM_LEVEL);
    }
}
