/*
 * Runs the quest-chains screen for the selected episode. Awake caches EpisodeDW and the title, and
 * Start binds each lock to the episode level at its list index and sets the chains and main-lock
 * state. Once the screen has brightened, Start plays any pending lock unlocks, otherwise the chest
 * opening, otherwise popups. Level 9 is the main lock: once all locks are unlocked and animated,
 * the chains go away and it becomes clickable. Completing it leads to the chest, an info popup, a
 * new seal animation and then the map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuestChainsWindow : MonoBehaviour, IStandartSceneSupport
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static QuestChainsWindow Instance;

    [SerializeField]
    private Text titleLabelEpisode;

    [SerializeField]
    private SealsButton sealsButton;

    [SerializeField]
    private NewSealAnimation newSealAnimation;

    [SerializeField]
    private GameObject closedChest;

    [SerializeField]
    private GameObject openedChest;

    [SerializeField]
    private GameObject openAnimation;

    [SerializeField]
    private GameObject chestDust;

    [SerializeField]
    private GameObject chestShadow;

    [SerializeField]
    private List<QuestChainsLock> locks;

    [SerializeField]
    private RectTransform chains;

    [SerializeField]
    private GameObject chainsBlow;

    [SerializeField]
    private Button mainLockButton;

    [SerializeField]
    private ClickZoom mainLockClickZoom;

    [SerializeField]
    private LivesBuy livesBuyPopup;

    [SerializeField]
    private AdvancedInfoPopup advancedInfoPopup;

    [SerializeField]
    private StartLevelPopup startLevelPopup;

    [SerializeField]
    private BoostersBuyPopup boostersPopup;

    [SerializeField]
    private RateGamePopup rateGamePopup;

    [SerializeField]
    private PopUp messagePopup;

    [SerializeField]
    private GameObject developerButton;

    [SerializeField]
    private DeveloperPanel developerPanel;

    [SerializeField]
    private TutorialManagerQuestChains tutorialManagerQuestChains;

    /// <summary>
    /// Loaded in Awake. Every level lookup on this screen goes through it.
    /// </summary>
    public EpisodeDW EpisodeDW { get; private set; }

    private void Awake()
    {
        Instance = this;
        EpisodeDW = LevelsStorage.Instance.Episode();
        // The key is built from the selected map piece id; for example, id 3 gives
        // "levels_3_Title".
        titleLabelEpisode.text = StringExtensions.Localize("levels_" + GameStateManager.Instance.SelectedMapPieceId + "_Title").ArabicFix();
        sealsButton.UpdateState();
        developerButton.SetActive(Singleton<BuildTypeSettings>.Instance.DeveloperBuild);
        GameStateManager.Instance.LevelsFirstOpenNewPack = false;
    }

    private void Start()
    {
        // InitLocks must run first, because SetSceneState reads lock states that depend on the
        // bound levels.
        InitLocks();
        SetSceneState();
        Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.QUEST_CHAINS_WINDOW);
        // Removed again in OnDestroy through RemoveAllListeners.
        Singleton<WindowManager>.Instance.OnQuestChainsWindowClose.AddListener(OnBackButtonClick);
        Singleton<ScreenLock>.Instance.BrightenScreen(
            () =>
            {
                tutorialManagerQuestChains.NotifyEvent(TutorialManagerQuestChainsEvents.QuestChainsOpened, EpisodeDW);
                // Short-circuit order: the chest is only tried when no lock animation started, and
                // popups only when neither started.
                if (!StartLocksUnlockAnimation() && !StartChestOpenAnimation())
                {
                    ShowPopups();
                }
            }
        );
        Singleton<AnalyticsController>.Instance.RegisterEpisodeOpened(EpisodeDW);
        EpisodeDW.SetEpisodeOpenRegistered();
    }

    /// <summary>
    /// Any active tutorial suppresses popups. A return from Game with zero or fewer lives shows the
    /// lives offer, and a return from Game with lives shows nothing. Arrival from any other scene
    /// checks the rate popup.
    /// </summary>
    private void ShowPopups()
    {
        if (tutorialManagerQuestChains.IsAnyTutorialActive())
        {
            return;
        }

        if (Singleton<WindowManager>.Instance.PreviousScene == SceneType.Game && Singleton<LivesController>.Instance.LivesCount <= 0)
        {
            livesBuyPopup.Show();
        }
        else if (Singleton<WindowManager>.Instance.PreviousScene != SceneType.Game)
        {
            rateGamePopup.CheckForShow();
        }
    }

    public void OnDestroy()
    {
        // Guards teardown, when the WindowManager singleton may already be gone.
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.OnQuestChainsWindowClose.RemoveAllListeners();
        }

        Instance = null;
    }

    /// <summary>
    /// Only UnlockedAndAnimated counts, so a lock whose unlock has not played yet keeps the chains.
    /// An empty list counts as all unlocked.
    /// </summary>
    private bool IsAllLocksUnlocked()
    {
        return locks.All(
            l => l.State == QuestChainsLockState.UnlockedAndAnimated
        );
    }

    /// <summary>
    /// Level index 9 stands for the main lock; its completion drives both the main-lock state and
    /// the chest opening.
    /// </summary>
    private bool IsMainLockUnlocked()
    {
        var mainLockLevel = EpisodeDW.Level(9);
        return mainLockLevel.IsCompleted;
    }

    private void InitLocks()
    {
        // The lock at list position i is bound to Level(i), starting from Level(0). Locks whose
        // unlock already played are hidden straight away.
        var index = 0;
        foreach (var q in locks)
        {
            q.SetLevelDW(EpisodeDW.Level(index++));

            if (q.State == QuestChainsLockState.UnlockedAndAnimated)
            {
                q.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The chains show while any lock is not yet animated. The main lock is clickable only after
    /// the chains are gone and while level 9 is not completed.
    /// </summary>
    private void SetSceneState()
    {
        if (IsAllLocksUnlocked())
        {
            chains.gameObject.SetActive(false);
            if (IsMainLockUnlocked())
            {
                DisableMainLock();
            }
            else
            {
                EnableMainLock();
            }
        }
        else
        {
            chains.gameObject.SetActive(true);
            DisableMainLock();
        }
    }

    /// <summary>
    /// Plays every pending unlock and reports whether any started. Because the later check only
    /// tests for Locked, locks that have just started animating count as unlocked, so the chains
    /// removal can begin in the same call.
    /// </summary>
    private bool StartLocksUnlockAnimation()
    {
        var started = false;
        foreach (var ql in locks)
        {
            if (ql.State == QuestChainsLockState.UnlockedNotAnimated)
            {
                ql.PlayUnlockAnimation();
                started = true;
            }
        }

        if (!started)
        {
            return false;
        }

        if(locks.All(l => l.State != QuestChainsLockState.Locked))
        {
            StartChainsRemoveAnimation();
        }

        return true;
    }

    /// <summary>
    /// Blocks input for 1 s. The chains fade out over 0.2 s; the delayed step then hides them,
    /// enables the main lock and turns off the burst.
    /// </summary>
    private void StartChainsRemoveAnimation()
    {
        Singleton<ScreenLock>.Instance.Activate(false);
        chainsBlow.SetActive(true);
        LeanTween.alpha(chains, 0f, 0.2f);
        LeanTween.delayedCall(
            1f, () =>
            {
                Singleton<ScreenLock>.Instance.Deactivate();
                chains.gameObject.SetActive(false);
                EnableMainLock();
                chainsBlow.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Returns true whenever level 9 is completed, even if the animation is deferred until a
    /// tutorial finishes.
    /// </summary>
    private bool StartChestOpenAnimation()
    {
        if (!IsMainLockUnlocked())
        {
            return false;
        }

        tutorialManagerQuestChains.NotifyEvent(TutorialManagerQuestChainsEvents.ChestUnlocked);

        // If the ChestUnlocked event has started a tutorial, the opening waits for that tutorial's
        // finish callback.
        var activeTutorial = tutorialManagerQuestChains.GetActiveTutorial();
        if (activeTutorial != null)
        {
            activeTutorial.SetTutorialFinishedCallback(ChestOpenAnimation);
        }
        else
        {
            ChestOpenAnimation();
        }

        return true;
    }

    private void ChestOpenAnimation()
    {
        // Input stays blocked until the AnimationCustomEnd handler calls AfterChestOpenAnimation.
        Singleton<ScreenLock>.Instance.Activate(false);
        Singleton<AudioController>.Instance.PlaySound(SoundType.OpenBigChest);
        openedChest.SetActive(true);
        closedChest.SetActive(false);
        openAnimation.GetComponent<AnimationCustomEnd>().SetHandler(AfterChestOpenAnimation);
        openAnimation.SetActive(true);
    }

    private void AfterChestOpenAnimation()
    {
        openAnimation.SetActive(false);
        Singleton<ScreenLock>.Instance.Deactivate();
        // Built with a fixed id and name. Its BonusPack.Seal picks the 1-based seal that
        // NewSealAnimation shows.
        var chestDW = new ChestDW(0, "FinalChest_Epi7");
        // Chain of events: the popup closes, analytics records the episode, the seal animation
        // plays, input is locked for 0.5 s, then the map loads.
        advancedInfoPopup.SetCloseListener(() =>
        {
            Singleton<AnalyticsController>.Instance.RegisterEpisodeCompleted(EpisodeDW);
            newSealAnimation.StartAnimation(
                chestDW.BonusPack.Seal, () =>
                {
                    Singleton<ScreenLock>.Instance.Activate(false);
                    LeanTween.delayedCall(0.5f, () =>
                    {
                        Singleton<ScreenLock>.Instance.Deactivate();
                        OpenMapWindow();
                    });
                }
            );
        });
        advancedInfoPopup.ShowForChest(chestDW, EpisodeDW, true);
        // The chest visuals are hidden 0.4 s after the popup is requested, while the popup covers
        // them.
        LeanTween.delayedCall(0.4f, () =>
        {
            openedChest.SetActive(false);
            chestDust.SetActive(false);
            chestShadow.SetActive(false);
        });
    }

    private void EnableMainLock()
    {
        mainLockButton.enabled = true;
        mainLockClickZoom.enabled = true;
    }

    private void DisableMainLock()
    {
        mainLockButton.enabled = false;
        mainLockClickZoom.enabled = false;
    }

    public void ShowStartLevelPopup(LevelDW levelDW)
    {
        startLevelPopup.Show(EpisodeDW, levelDW);
    }

    public void PlayNewSealAnimation(int sealId, System.Action callback)
    {
        newSealAnimation.StartAnimation(sealId, callback);
    }

    /// <summary>
    /// Shows the start popup with a positive lives count and the lives offer otherwise.
    /// </summary>
    public void LockClicked(LevelDW levelDW)
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        if (Singleton<LivesController>.Instance.LivesCount > 0)
        {
            ShowStartLevelPopup(levelDW);
        }
        else
        {
            ShowLivesBuyPopup();
        }
    }

    public void OpenMapWindow()
    {
        Singleton<WindowManager>.Instance.LoadSceneWithFade(SceneType.Map);
    }

    public void OnMainLockClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // Unlike LockClicked, this opens level 9 without checking lives.
        ShowStartLevelPopup(EpisodeDW.Level(9));
    }

    public void OnBackButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Singleton<WindowManager>.Instance.LoadSceneWithFade(SceneType.Map);
    }

    public void OnShopButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        OpenShop("QuestChains");
    }

    public void OnDeveloperButtonClick()
    {
        developerPanel.currentEpisodeDW = EpisodeDW;
        developerPanel.gameObject.SetActive(true);
    }

    #region IStandartSceneSupport implementation

    /// <summary>
    /// After the Seals scene unloads, the button sprite is refreshed. The seal animation is hidden
    /// if it is still active, which is the case after its tutorial path, since that path skips
    /// self-hiding.
    /// </summary>
    public void UpdateAfterAdditiveSceneUnload(SceneType additiveScene)
    {
        if (additiveScene == SceneType.Seals)
        {
            sealsButton.UpdateState();
            if (newSealAnimation.gameObject.activeSelf)
            {
                newSealAnimation.gameObject.SetActive(false);
            }
        }
    }

    public void ShowNoInternetPopup()
    {
        ShowPopupInfo("util_NoInternet".Localize().ArabicFix(), "util_Error".Localize().ArabicFix());
    }

    public void ShowPopupInfo(string message, string title, bool showGirl = false)
    {
        messagePopup.PopupInfo(message, title, null, null, showGirl, false);
    }

    /// <summary>
    /// With unlimited lives only the blocked sound plays, and no popup opens.
    /// </summary>
    public void ShowLivesBuyPopup()
    {
        if (Singleton<LivesController>.Instance.IsLivesUnlimited)
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
        else
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
            livesBuyPopup.Show();
        }
    }

    public void ShowPurchasePopup(bool success)
    {
        if (success)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ShopBuy);
        }
        // The success flag picks the message and title keys and is also passed as the popup's last
        // argument.
        messagePopup.PopupInfo((success ? "shop_PurchaseSuccess" : "shop_PurchaseFail").Localize().ArabicFix(), (success ? "util_Message" : "util_Error").Localize().ArabicFix(), null, null, false, success);
    }

    public void ShowBoosterBuyPopup(BoosterType boosterType)
    {
        boostersPopup.Show(boosterType, false, EpisodeDW);
    }

    public void ShowCommonOfferPopup(Offer offer)
    {
    }

    public void ShowStarterPackPurchasedPopup()
    {
    }

    /// <summary>
    /// Always returns true once the shop scene load has been requested.
    /// </summary>
    public bool OpenShop(string fromScreen)
    {
        Singleton<WindowManager>.Instance.LoadSceneWithFadeAdditive(SceneType.Shop);
        Singleton<AnalyticsController>.Instance.RegisterOpenStore("Shop", fromScreen);
        return true;
    }

    #endregion
}
