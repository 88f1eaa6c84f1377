/*
 * Presents the entry to a bonus level or a quest episode. ShowBonus and ShowQuest record the piece
 * and mode. SetAppearance picks the sprite, title and bonus pack and wires OK, and Appear shows
 * the popup. OK disappears the popup, then either starts the bonus level when lives remain, or
 * sets up the quest episode on GameStateManager and plays the map camera animation toward the
 * piece. Listeners added on each showing are removed in OnDisable, which also re-enables OK.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BonusLevelPopup : PopupBase
{
    [SerializeField] private Image Image;
    [SerializeField] private Text TitleText;
    [SerializeField] private Button CloseButton;
    [SerializeField] private Button OkButton;
    [SerializeField] private Text OkButtonText;
    [SerializeField] private BonusItemsSetter bonusItemsContainer;
    [SerializeField] public Sprite questCommon;
    [SerializeField] public Sprite questGhost;

    private MapPiece mapPiece;
    private bool isQuest;
    /// <summary>
    /// Stays -1 until ShowQuest sets it; ShowBonus does not reset it, but isQuest false keeps it
    /// unread.
    /// </summary>
    private int episodeNum = -1;

    public void ShowBonus(MapPiece piece)
    {
        mapPiece = piece;
        isQuest = false;
        ShowInternal();
    }

    public void ShowQuest(MapPiece piece, int episode)
    {
        episodeNum = episode;
        mapPiece = piece;
        isQuest = true;
        ShowInternal();
    }

    private void ShowInternal()
    {
        SetAppearance();
        // These listeners are added per showing and removed only in OnDisable, so the popup must
        // be disabled between showings to avoid duplicates.
        CloseButton.onClick.AddListener(Close);
        Appear(null, null, true);
        WindowManager.Instance.SetCurrentWindow(WindowName.BONUS_LEVEL_PANEL);
        Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak);
    }

    #region Events

    public void OnEnable()
    {
        WindowManager.Instance.OnBonusLevelPanelClose.AddListener(Close);
    }

    public void OnDisable()
    {
        OkButton.enabled = true;
        OkButton.onClick.RemoveAllListeners();
        CloseButton.onClick.RemoveAllListeners();
        WindowManager.Instance.OnBonusLevelPanelClose.RemoveAllListeners();
    }

    #endregion Events

    private void SetAppearance()
    {
        if (isQuest)
        {
            // The big-quest episode gets the ghost sprite; every other episode gets the common
            // one.
            if (episodeNum == LevelsStorage.BigQuestEpisodeNum)
            {
                Image.sprite = questGhost;
            }
            else
            {
                Image.sprite = questCommon;
            }
            // The key appends the episode number, e.g. episode 3 reads "levels_episodeName_3".
            TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("levels_episodeName_" + episodeNum);
        }
        else
        {
            Image.sprite = questCommon;
            TitleText.text = LanguageManager.Instance.GetTextValue("bonus_title_" + mapPiece.id);
        }
        OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusLevelTry");

        CloseButton.gameObject.SetActive(true);
            
        SetBonusInfo();

        OkButton.onClick.AddListener(OnStartClick);
    }

    private void SetBonusInfo()
    {
        ServerConfig.BonusPackDO packDo = null;
        if (isQuest)
        {
            // A quest's pack comes from the quest at the episode's last level index, e.g. 12
            // levels gives index 11. If there is no quest or no pack, the tiles are left as they
            // were.
            int levelCount = LevelsStorage.Instance.LevelCount(episodeNum);
            Quest quest = LevelsStorage.Instance.GetQuestForIndex(episodeNum, levelCount - 1);
            if(quest != null) packDo = Singleton<ServerConfig>.Instance.Config.GetBonusPack(quest.Id);
        }
        else
        {
            packDo = Singleton<ServerConfig>.Instance.Config.GetBonusPack(mapPiece.bonusPackId);
        }
        if (packDo == null)
        {
            return;
        }
        bonusItemsContainer.SetBonusInfo(packDo);
    }

    private void OnStartClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        if (isQuest)
        {
            // The level or quest starts only after the disappear animation ends.
            Disappear(StartQuest);
        }
        else
        {
            Disappear(StartLevel);
        }
    }

    void StartLevel()
    {
        // With no lives left, the lives purchase panel opens instead of loading.
        if (LivesController.Instance.LivesCount > 0)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
            GameStateManager.Instance.isBonusEpisode = true;
            GameStateManager.Instance.SelectedLevel = mapPiece.bonusLevelNum;
            GameStateManager.Instance.MapPiece = mapPiece;
            LoadingScreen.Instance.StartLoadingLevel();
        }
        else
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
            MapWindow.Instance._livesBuyPanel.Show();
        }
    }

    /// <summary>
    /// Only sets flags and the selection on GameStateManager (level 0 of the episode) and plays the
    /// camera animation; no scene is loaded here. liveBuyShow is set when out of lives,
    /// openingNewEpisode otherwise.
    /// </summary>
    void StartQuest()
    {
        if (LivesController.Instance.LivesCount <= 0)
        {
            GameStateManager.Instance.liveBuyShow = true;
        }
        else
        {
            GameStateManager.Instance.openingNewEpisode = true;
        }
        GameStateManager.Instance.SelectedEpisode = episodeNum;
        GameStateManager.Instance.SelectedLevel = 0;
                    
        MapWindow.Instance.PlayCameraAnimation(mapPiece.CameraPoint);
        isQuest = false;
    }

    public void Close()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // After the popup disappears, the map window shows its starter pack popup.
        Disappear(MapWindow.Instance.ShowStarterPackPopup);
    }
}
