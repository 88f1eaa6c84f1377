/*
 * Runs the seals notebook, loaded additively over another scene. Awake sets the layout, computes
 * SafeRect from the camera bounds and creates a SealView for each received seal id from 1 to 12.
 * The views stay hidden while the SealsIntro tutorial is unfinished. Start records analytics,
 * binds the close event and notifies the tutorial once the screen is bright. Exit fades the
 * screen, restores the window id for the previous scene and unloads the Seals scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SealsWindow : MonoBehaviour, IStandartSceneSupport
{
    /// <summary>
    /// Base y for the backdrop, scaled by the screen ratio in SetLayout.
    /// </summary>
    private const float mapPosY = -395f;
    /// <summary>
    /// Inset in world units kept clear on each screen edge for dragged seals.
    /// </summary>
    private const float SafeOffset = 0.5f;

    public static SealsWindow Instance;
    [SerializeField]
    private Transform back;

    [SerializeField]
    private Transform note;

    [SerializeField]
    private GameObject sealViewPrefab;

    [SerializeField]
    private GameObject developerButton;

    [SerializeField]
    private DeveloperPanel developerPanel;

    [SerializeField]
    private TutorialManagerSeals tutorialManagerSeals;

    private List<GameObject> sealViews = new List<GameObject>();
    public Rect SafeRect { get; private set; }
    /// <summary>
    /// Equals the number of views created, which is the number of received seals.
    /// </summary>
    public int UnlockedSealsCount => sealViews.Count;

    private void Awake()
    {
        Instance = this;
        SetLayout();
        SetSafeRect();
        PrepareSeals();
        if (!TutorialBase.IsTutorialCompleted(TutorialCategory.SealsIntro))
        {
            CloseNotebook();
        }

        developerButton.SetActive(Singleton<BuildTypeSettings>.Instance.DeveloperBuild);
        // Seeing the notebook clears the flag, so SealsButton returns to the closed sprite on its
        // next UpdateState.
        GameData.Instance.NewSealsReceived = false;
    }

    private void SetSafeRect()
    {
        // Converts the viewport corners to world space at z 0, then shrinks the rect by 0.5 on
        // each side. For example, world bounds (-5,-9) to (5,9) give x -4.5, y -8.5, width 9 and
        // height 17.
        var min = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        var max = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        SafeRect = new Rect(min.x + SafeOffset, min.y + SafeOffset, max.x - min.x - 2 * SafeOffset, max.y - min.y - 2 * SafeOffset);
    }

    private void SetLayout()
    {
        float screenRatio = Singleton<WindowManager>.Instance.ScreenRatio;
        // y = -395 / ratio² + 48; for example, ratio 2 gives -98.75 + 48 = -50.75. Ratios above
        // 1.95 also shrink the window to 0.9 and lower the backdrop by 10.
        back.transform.localPosition = new Vector2(back.transform.localPosition.x, mapPosY / (screenRatio * screenRatio) + 48f);
        if (screenRatio > 1.95f)
        {
            transform.localScale = new Vector2(0.9f, 0.9f);
            back.transform.localPosition -= new Vector3(0, 10, 0);
        }
    }

    private void PrepareSeals()
    {
        sealViews.Clear();
        // Seal ids run from 1 to 12 inclusive; ids not yet received are skipped.
        for (var i = 1; i <= 12; i++)
        {
            if (!SealDW.IsSealReceived(i))
            {
                continue;
            }

            var sealView = Instantiate(sealViewPrefab);
            sealView.transform.SetParent(note, false);
            var sealDW = new SealDW(i);
            var sealViewScript = sealView.GetComponent<SealView>();
            sealViewScript.Init(sealDW);
            // Init reads IsJustReceived before this clears it, so the first-time placement happens
            // only once per seal.
            sealDW.SkipJustReceived();
            sealViews.Add(sealView);
        }
    }

    private void Start()
    {
        Singleton<AnalyticsController>.Instance.RegisterOpenSeals();
        if (!TutorialBase.IsTutorialCompleted(TutorialCategory.SealsIntro))
        {
            Singleton<AnalyticsController>.Instance.RegisterUnlockSeals();
        }
        Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.SEALS_WINDOW);
        Singleton<WindowManager>.Instance.OnSealsWindowClose.AddListener(OnExitButtonClick);
        Singleton<ScreenLock>.Instance.BrightenScreen(() =>
        {
            tutorialManagerSeals.NotifyEvent(TutorialManagerSealsEvents.SealsOpened);
        });
    }

    private void ExitSeals()
    {
        Singleton<ScreenLock>.Instance.BrightenScreen();
        // Restores the window id for Levels, Map or QuestChains; any other previous scene leaves
        // the current window unchanged.
        if (Singleton<WindowManager>.Instance.PreviousScene == SceneType.Levels)
        {
            Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.LEVEL_WINDOW);
        } 
        else if (Singleton<WindowManager>.Instance.PreviousScene == SceneType.Map)
        {
            Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);
        }
        else if (Singleton<WindowManager>.Instance.PreviousScene == SceneType.QuestChains)
        {
            Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.QUEST_CHAINS_WINDOW);
        }
        SceneManager.SetActiveScene(SceneManager.GetActiveScene());
        Singleton<WindowManager>.Instance.UnloadAdditiveScene(SceneType.Seals);
    }

    public void OnDestroy()
    {
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.OnSealsWindowClose.RemoveAllListeners();
        }

        Instance = null;
    }

    /// <summary>
    /// The views stay hidden until ShowSeals. OpenNotebook only notifies the tutorial.
    /// </summary>
    private void CloseNotebook()
    {
        foreach (var go in sealViews)
        {
            go.SetActive(false);
        }
    }

    public void OpenNotebook()
    {
        tutorialManagerSeals.NotifyEvent(TutorialManagerSealsEvents.NotebookOpened);
    }

    public void ShowSeals()
    {
        foreach (var go in sealViews)
        {
            go.SetActive(true);
        }
    }

    public void OnExitButtonClick()
    {        
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Singleton<ScreenLock>.Instance.FadeScreen(ExitSeals);
    }

    public void OnDeveloperButtonClick()
    {
        developerPanel.gameObject.SetActive(true);
    }

    #region IStandartSceneSupport implementation

    public void UpdateAfterAdditiveSceneUnload(SceneType additiveScene)
    {
    }

    public void ShowNoInternetPopup()
    {
    }

    public void ShowPopupInfo(string message, string title, bool showGirl = false)
    {
    }

    public void ShowLivesBuyPopup()
    {
    }

    public void ShowBoosterBuyPopup(BoosterType boosterType)
    {
    }

    public void ShowPurchasePopup(bool success)
    {
    }

    public void ShowCommonOfferPopup(Offer offer)
    {
    }

    public void ShowStarterPackPurchasedPopup()
    {
    }

    /// <summary>
    /// Returns true without opening anything.
    /// </summary>
    public bool OpenShop(string fromScreen)
    {
        return true;
    }

    #endregion
}
