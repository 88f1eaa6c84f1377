/*
 * A popup shown when a level is lost. It lets the player pay to continue or surrender into the
 * LosePanel. Show records whether the loss came from running out of time and fixes the continue
 * cost at one crystal when any crystals exist, otherwise at the server-configured coin price. Show
 * then hands AppearInternal, which fills the texts and price label, and AnimArrival, which slides
 * the elements in, to Appear. ContinueGame spends crystals before coins and opens the shop when
 * the player can pay neither. ResetAppearance moves everything back to its start positions for the
 * next show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SmartLocalization;

public class EndGamePanel : PopupBase
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text continueButtonText;

    [SerializeField] private GameObject continueText;
    [SerializeField] private GameObject surrenderText;

    [SerializeField] private Text _shopButtonText;
    [SerializeField] private Text _labelText;

    [SerializeField] private LosePanel _losePanel;
    [SerializeField] private Image _labelImage;
    [SerializeField] private Sprite _coinsSprite;
    [SerializeField] private Sprite _crystalSprite;

    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject surrenderButton;

    /// <summary>
    /// True when the loss came from time running out. That changes the title, labels the continue
    /// button with the added seconds, and skips ClearTray on continue.
    /// </summary>
    private bool noTimeLeft = false;

    private float titleTextPos = 145f;
    private float continueTextPos = 80f;
    private float continueBtnPos = 10f;
    private float surrenderTextPos = -70f;
    private float surrenderBtnPos = -135f;
    /// <summary>
    /// The local Y that the texts and buttons are reset to, and from which AnimArrival slides them
    /// up to the positions above.
    /// </summary>
    private float initPos = -330f;

    private float ANM_TIME = 0.4f;
    private float DELAY_TIME = 0.3f;
    private int continueCost;

    public void Show()
    {
        Show(false);
    }

    public void Show(bool noTime)
    {
        noTimeLeft = noTime;
        continueCost = PlayerData.Instance.CrystalsCount > 0 ? 1 : Singleton<ServerConfig>.Instance.Config.Prices.ContinueGameCost;
        Appear(AppearInternal, AnimArrival, true);

        WindowManager.Instance.SetCurrentWindow(WindowName.END_GAME_PANEL);
        Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked, false);
    }

    void AppearInternal()
    {
        //set correct bg label
        if (PlayerData.Instance.CrystalsCount > 0)
        {
            _labelImage.sprite = _crystalSprite;
        }
        else
        {
            _labelImage.sprite = _coinsSprite;
        }

        //set texts
        if (noTimeLeft)
        {
            titleText.text = LanguageManager.Instance.GetTextValue("lose_TitleNoTime");
            continueButtonText.text = "+" + Singleton<ServerConfig>.Instance.Config.Common.ContinueGameAddedTime + LanguageManager.Instance.GetTextValue("util_Seconds");
        }
        else
        {
            titleText.text = LanguageManager.Instance.GetTextValue("lose_Title");
            continueButtonText.text = LanguageManager.Instance.GetTextValue("lose_Continue");
        }

        //обновляем лейблы
        UpdateLabel();

        //проверка показ текстов "что произойдет"
        CheckTexts();
    }

    /// <summary>
    /// Locks input and staggers the slide-ins, starting 0.5 s in, with hidden texts taking no slot.
    /// With both texts shown, the items start at 0.5, 0.5, 0.8, 1.1 and 1.4 s and input unlocks at
    /// 1.8 s. Without them, the items start at 0.5, 0.5 and 0.8 s and input unlocks at 1.2 s.
    /// </summary>
    void AnimArrival()
    {
        ScreenLock.Instance.Activate(false);

        float currentTimer = 0.5f;

        LeanTween.moveLocalY(titleText.gameObject, titleTextPos, ANM_TIME).setEase(LeanTweenType.easeOutCirc).setDelay(currentTimer);

        if (continueText.activeSelf)
        {
            LeanTween.moveLocalY(continueText, continueTextPos, ANM_TIME).setEase(LeanTweenType.easeOutCirc).setDelay(currentTimer);
            currentTimer += DELAY_TIME;
        }

        LeanTween.moveLocalY(continueButton, continueBtnPos, ANM_TIME).setEase(LeanTweenType.easeOutCirc).setDelay(currentTimer);
        currentTimer += DELAY_TIME;

        if (surrenderText.activeSelf)
        {
            LeanTween.moveLocalY(surrenderText, surrenderTextPos, ANM_TIME).setEase(LeanTweenType.easeOutCirc).setDelay(currentTimer);
            currentTimer += DELAY_TIME;
        }

        LeanTween.moveLocalY(surrenderButton, surrenderBtnPos, ANM_TIME).setEase(LeanTweenType.easeOutCirc).setDelay(currentTimer);

        currentTimer += ANM_TIME;

        LeanTween.delayedCall(currentTimer, ScreenLock.Instance.Deactivate);
    }

    /// <summary>
    /// The explanatory texts appear only on the first show ever, tracked by a PlayerPrefs flag.
    /// ResetAppearance hides them again afterwards.
    /// </summary>
    void CheckTexts()
    {
        if (PlayerPrefs.GetInt("LosePanelShown", 0) == 0)
        {
            continueText.SetActive(true);
            surrenderText.SetActive(true);
            PlayerPrefs.SetInt("LosePanelShown", 1);
        }
    }

    public void OnEnable()
    {
        UpdateShopButton();
        // The shop button's coin count is set once now, then kept current through the event until
        // OnDisable unsubscribes.
        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
    }

    public void OnDisable()
    {
        // Removes every listener on OnEndGamePanelClose, including ones added elsewhere.
        WindowManager.Instance.OnEndGamePanelClose.RemoveAllListeners();
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
    }

    #region Buttons
    public void UpdateShopButton()
    {
        _shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

    public void UpdateLabel()
    {
        _labelText.text = continueCost.ToString();
    }

    public void OnSurrenderButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);

        Disappear(() =>
        {
            _losePanel.Show();
            ResetAppearance();
        });
    }

    public void OnContinueButtonClick()
    {
        ContinueGame();
    }

    public void OnShopButtonClick()
    {
        WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
        Singleton<AnalyticsController>.Instance.RegisterOpenStore("Shop", "EndGame");
        WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_GAME);
    }
    #endregion Buttons

    private void ContinueGame()
    {
        bool paid = false;
        if (PlayerData.Instance.CrystalsCount > 0)
        {
            paid = true;
            // A crystal continue always removes exactly one crystal, which matches continueCost
            // being 1 whenever crystals were present at Show.
            PlayerData.Instance.CrystalsCount--;
        }
        else if (PlayerData.Instance.CoinsCount >= continueCost)
        {
            paid = true;
            PlayerData.Instance.CoinsCount -= continueCost;
        }

        if (paid)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);
            GameManager.Instance.usedContinue += 1;
            Disappear(ResetAppearance);
            GameWindow.Instance.ContinueGame(noTimeLeft);

            // After a non-time loss, the finished-level state and the losing pieces are cleared.
            // After a time loss, GameWindow.ContinueGame gets the flag instead.
            if (!noTimeLeft)
            {
                ClearTray();
            }
        }
        else
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked, false);
            WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
            Singleton<AnalyticsController>.Instance.RegisterOpenStore("Shop", "EndGame");
            WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_GAME);
        }
    }

    private void ClearTray()
    {
        GameManager.Instance.SetFinishedLevel(false);
        GameManager.Instance.OnLoseRemove();
    }


    /// <summary>
    /// Zero-duration tweens snap the elements back: the title to 0 and the rest to initPos, ready
    /// for the next arrival animation.
    /// </summary>
    private void ResetAppearance()
    {
        continueText.SetActive(false);
        surrenderText.SetActive(false);

        LeanTween.moveLocalY(titleText.gameObject, 0, 0f);
        LeanTween.moveLocalY(continueText, initPos, 0f);
        LeanTween.moveLocalY(continueButton, initPos, 0f);
        LeanTween.moveLocalY(surrenderText, initPos, 0f);
        LeanTween.moveLocalY(surrenderButton, initPos, 0f);
    }
}
