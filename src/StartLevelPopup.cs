/*
 * Level start panel. Show reads the booster tutorial flag, configures the panel for the selected
 * level, then slides it in. The level's extra info chooses the gem style and whether a stars panel
 * with coin rewards or a clocks panel is shown. Totem episodes always use clocks and their own
 * title. While the panel is active and boosters are enabled, the booster counters follow
 * PlayerData change events. Close turns off every style object after the slide-out, so the next
 * Show starts with only the ones it enables.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Bravinor;

public class StartLevelPopup : PopupBase
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private GameObject stars;

    [SerializeField]
    private GameObject clocks;

    [SerializeField]
    private GameObject standartGems;

    [SerializeField]
    private GameObject glassGems;

    [SerializeField]
    private GameObject goldGems;

    [SerializeField]
    private GameObject boostersContainer;

    [SerializeField]
    private Text reverseAmount;

    [SerializeField]
    private Text hammerAmount;

    [SerializeField]
    private Text magnetAmount;

    [SerializeField]
    private Text shuffleAmount;

    [SerializeField]
    private Text[] coinsAmountText;

    /// <summary>
    /// Set in Show before Appear, so OnEnable and OnDisable subscribe and unsubscribe under the
    /// same value.
    /// </summary>
    private bool boostersEnabled;

    public void Show()
    {
        // The key is the prefix plus the enum name, for example "TutorialTypeBoosters". A missing
        // key reads as 0, which keeps boosters hidden.
        boostersEnabled = PlayerPrefs.GetInt("TutorialType" + TutorialType.Boosters) == 1;

        SetAppearance();
        Appear(null, null, false);
    }

    public void OnEnable()
    {
        WindowManager.Instance.SetCurrentWindow(WindowName.START_LEVEL_PANEL);
        // The window manager's close event goes to the same handler as the close button, click
        // sound included.
        WindowManager.Instance.OnStartLevelPanelClose.AddListener(OnCloseButtonClick);

        if(boostersEnabled) {
            PlayerData.Instance.UpdateHammerBonusCount += SetBoostersAmount;
            PlayerData.Instance.UpdateMagnetBonusCount += SetBoostersAmount;
            PlayerData.Instance.UpdateReverseBonusCount += SetBoostersAmount;
            PlayerData.Instance.UpdateShuffleBonusCount += SetBoostersAmount;
        }
    }

    public void OnDisable() {
        if(boostersEnabled) {
            PlayerData.Instance.UpdateHammerBonusCount -= SetBoostersAmount;
            PlayerData.Instance.UpdateMagnetBonusCount -= SetBoostersAmount;
            PlayerData.Instance.UpdateReverseBonusCount -= SetBoostersAmount;
            PlayerData.Instance.UpdateShuffleBonusCount -= SetBoostersAmount;
        }

        WindowManager.Instance.OnStartLevelPanelClose.RemoveAllListeners();
    }

    private void SetAppearance() {

        if(boostersEnabled) {
            boostersContainer.SetActive(true);
            // Fills the counters now, because the change events only update them later.
            SetBoostersAmount();
        } else {
            boostersContainer.SetActive(false);
        }

        // Totem levels are always looked up in the totem episode, and this overwrites the selected
        // episode as a side effect.
        if(GameStateManager.Instance.isTotemEpisode) {
            GameStateManager.Instance.SelectedEpisode = LevelsStorage.TotemEpisodeNum;
        }

        // Style and Type are stored as ints and cast to the LevelStyle and LevelType enums below.
        var levelAddInfo = LevelsStorage.Instance.GetLevelAddInfo(GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel);

        SetGems(levelAddInfo.Style);

        if(GameStateManager.Instance.isTotemEpisode) {
            SetForTotem();
        } else {
            var levelType = (LevelType)levelAddInfo.Type;
            // Standart and StarsForTime levels show stars, and every other type shows clocks.
            if(levelType == LevelType.Standart || levelType == LevelType.StarsForTime) {
                SetForStars();
            } else {
                SetForTimer();
            }
        }
    }

    private void SetForStars() {
        // The format argument is one-based, so a fake index of 4 shows as level 5.
        titleText.text = string.Format(LanguageManager.Instance.GetTextValue("pause_Title"), LevelsStorage.Instance.GetFakeIndex() + 1);
        stars.SetActive(true);

        // Reads the first three entries of both StarCoins and coinsAmountText, so each needs at
        // least three.
        for(int i = 0; i < 3; i++) {
            coinsAmountText[i].text = Singleton<ServerConfig>.Instance.Config.Common.StarCoins[i].ToString();
        }
    }

    private void SetForTimer() {
        titleText.text = string.Format(LanguageManager.Instance.GetTextValue("pause_Title"), LevelsStorage.Instance.GetFakeIndex() + 1);
        clocks.SetActive(true);
    }

    private void SetForTotem() {
        titleText.text = LanguageManager.Instance.GetTextValue("levels_titleTotem");
        clocks.SetActive(true);
    }

    /// <summary>
    /// Enables one gem object, and unknown styles fall back to the standard gems. Nothing is turned
    /// off here, because Close handles that.
    /// </summary>
    private void SetGems(int style) {
        switch((LevelStyle)style) {
            case LevelStyle.Standart:
                standartGems.SetActive(true);
                break;
            case LevelStyle.Glass:
                glassGems.SetActive(true);
                break;
            case LevelStyle.Gold:
                goldGems.SetActive(true);
                break;
            default:
                standartGems.SetActive(true);
                break;
        }
    }

    private void SetBoostersAmount() {
        reverseAmount.text = PlayerData.Instance.ReverseBonusCount.ToString();
        hammerAmount.text = PlayerData.Instance.HammerBonusCount.ToString();
        magnetAmount.text = PlayerData.Instance.MagnetBonusCount.ToString();
        shuffleAmount.text = PlayerData.Instance.ShuffleBonusCount.ToString();
    }

    public void OnGoButtonClick() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // The panel stays shown while the loading screen takes over.
        LoadingScreen.Instance.StartLoadingLevel();
    }

    private void Close() {
        Disappear(()=> {
            stars.SetActive(false);
            clocks.SetActive(false);
            standartGems.SetActive(false);
            glassGems.SetActive(false);
            goldGems.SetActive(false);
        });
    }

    public void OnCloseButtonClick() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // Clears the totem flag so the next panel opens for a regular level.
        if(GameStateManager.Instance.isTotemEpisode) {
            GameStateManager.Instance.isTotemEpisode = false;
        }
        Close();
    }
}
