/*
 * Runs the map scene's window: it places the map for the screen ratio, collects the map pieces
 * from piecesContainer's children, and chains the arrival sequence through callbacks. Awake
 * brightens the screen with ShowRewardsPanel as the callback. That shows the daily rewards window
 * or goes straight to ShowAnims, which runs the coming-soon banner, the new-piece animations and
 * an optional bonus-time offer before CheckPassedQuest and ShowPopups. Start hooks the coin,
 * spins, last-chance and back-button events that OnDestroy unhooks. The rest answers buttons,
 * opens popups and plays the zoom that leaves for the Levels scene or the totems panel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using SmartLocalization;
using Bravinor;

/// <summary>
/// Map window.
/// </summary>
public class MapWindow : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; TotemHand and the camera zoom reach this window through it.
	/// </summary>
	public static MapWindow Instance;

	public MapOpenedPanel mapOpenedPanel;
	public AdvancedInfoPopup advancedInfoPopup;
	public BonusLevelPopup bonusLevelPopup;
	public RewardsWindow _rewardPanel;
	public PopUp _messagePopup;
	public StarterPackPopup starterPackPopup;
	public GameObject starterPackButton;
	public StartLevelPopup startLevelPopup;
	public OfferPopup offerPopup;
	public BoostersBuyPopup boostersPopup;
	[SerializeField] private Totems _totemsPanel;
	public LivesBuy _livesBuyPanel;
	[SerializeField] private GameObject _mapComingSon;
	public TutorialMap _tutorialMap;
	public TutorialAfterQuest _tutorialAfterQuest;

	public float _setLoopTime = 0.5f;
	/// <summary>
	/// Replaced in Start by the array GameStateManager returns, so this twelve-slot default is only
	/// seen before then.
	/// </summary>
	public int[] _starsEpisode = new int[12];

	[SerializeField]
	private Text _ComingText;

	[SerializeField] private ScrollRect scrollRect;

	[SerializeField] private Transform container;
	[SerializeField] private Transform map;
	[SerializeField] private Transform piecesContainer;
	[SerializeField] private Text _shopButtonText;
	[SerializeField] private DeveloperPanel _developerMapPanel;
	[SerializeField] private DeveloperPanel _developerTotemPanel;
	[SerializeField] private DeveloperPanel _developerAdsPanel;
	[SerializeField] private GameObject _burstPiece;
	/// <summary>
	/// Hidden while the totems panel is open, through SetObjectStateForTotem.
	/// </summary>
	[SerializeField] private List<GameObject> objectsToDisable = new List<GameObject>();

	/// <summary>
	/// Filled in Awake from piecesContainer's children in sibling order.
	/// </summary>
	private List<MapPiece> piecesList;

	[SerializeField] private MapCrystalsContainer _crystalsContainer;

	private const float mapPosY = -395f;

	public List<MapPiece> PiecesList {
		get {
			return piecesList;
		}
	}

	/// <summary>
	/// Order matters: piecesList must be filled before the Totems lookup below.
	/// </summary>
	void Awake()
	{
		Instance = this;
		SetScaleAndPos();
		FillPiecesList();
		_burstPiece.SetActive(false);
		_crystalsContainer.Init();

		// After a totem episode the map opens straight onto the totems panel.
		if (GameStateManager.Instance.isTotemEpisode) {
			OnTotemsButtonClick();
		}
		ScreenLock.Instance.BrightenScreen(ShowRewardsPanel);
		LoadingScreen.Instance.HidePanel();

		// Find returns the first Totems piece; its spins counter is placed and filled only once
		// that piece's state is past Found in the enum's order.
		MapPiece totemsPiece = piecesList.Find(piece => piece.type == PieceType.Totems);
		if (totemsPiece.State > AddContentState.Found) {
			ActivateSpinsCountText();
		}
	}

	/// <summary>
	/// y = mapPosY / ratio² + 48, so a ratio of 1 gives -347 and a ratio of 1.25 gives -395 /
	/// 1.5625 + 48 = -204.8; x is kept.
	/// </summary>
	private void SetScaleAndPos() {
		float screenRatio = WindowManager.Instance.ScreenRatio;
		map.transform.localPosition = new Vector2(map.transform.localPosition.x, mapPosY / (screenRatio * screenRatio) + 48f);
	}

	void FillPiecesList()
	{
		piecesList = new List<MapPiece>();
		for (int i = 0; i < piecesContainer.childCount; i++) {
			piecesList.Add(piecesContainer.GetChild(i).GetComponent<MapPiece>());
		}
	}

	public void ActivateSpinsCountText()
	{
		// Puts the counter 0.1 world units left of the Totems piece, then fills its text.
		totemSpinsCount.transform.position = piecesList.Find(piece => piece.type == PieceType.Totems).transform.position + new Vector3(-0.1f, 0, 0);
		UpdateSpinsCountText();
	}

	public void Start()
	{
		_starsEpisode = GameStateManager.Instance.EpisodeStars;

        // Awake has opened the totems panel after a totem level; the back key then closes that panel.
        if (!_totemsPanel.gameObject.activeSelf)
            WindowManager.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);
        // OnDestroy removes this listener again.
        WindowManager.Instance.OnMapWindowClose.AddListener(OnBackButtonClick);
		// Each += here has a matching -= in OnDestroy, so a destroyed map stops receiving coin,
		// spin and last-chance events.
		ShopManager.Instance.onShowLastChance += starterPackPopup.ShowLastChance;
		UpdateShopButton();
		CheckForOpenPieces();
        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
		PlayerData.Instance.UpdateSpinsCount += UpdateSpinsCountText;
		if (GameStateManager.Instance.isBonusEpisode) {
			GameStateManager.Instance.isBonusEpisode = false;
		}

		// The three developer buttons show only in developer builds.
		developerButton1.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
		developerButton2.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
		developerButton3.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
		
		// First map visit only: the stored flag keeps RewardsController.SetStart from running
		// again.
		if (PlayerPrefs.GetInt("MapActivated", 0) == 0) {
			PlayerPrefs.SetInt("MapActivated", 1);
			RewardsController.Instance.SetStart();
		}

		Singleton<AdsController>.Instance.PrepareVideoAd();
	}

    private void UpdateShopButton()
    {
        _shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

	[SerializeField] private Text totemSpinsCount;
	
	/// <summary>
	/// Shows the count only with at least one spin and the totem quest flag at 1; otherwise the
	/// text is blanked, so 0 spins shows nothing rather than "0".
	/// </summary>
	public void UpdateSpinsCountText() {
		if (PlayerData.Instance.SpinsCount > 0 && PlayerPrefs.GetInt("TotemQuestComplete", 0) == 1) {
			totemSpinsCount.text = PlayerData.Instance.SpinsCount.ToString();
		} else {
			totemSpinsCount.text = string.Empty;
		}
	}
	
    /// <summary>
    /// Found and ShownInLevels pieces become Received; pieces already past Received activate at
    /// once, while Received ones wait for ActivateAnimationForNewPieces in ShowAnims.
    /// CheckForUtilize runs on every piece between the two steps.
    /// </summary>
    private void CheckForOpenPieces()
    {
        foreach (MapPiece piece in piecesList)
        {
			if (piece.State == AddContentState.Found || piece.State == AddContentState.ShownInLevels) {
				piece.State = AddContentState.Received;
			}
			piece.CheckForUtilize();
			if (piece.State > AddContentState.Received)
            {
                piece.Activate();
            }
        }
    }

    /// <summary>
    /// If SetRewardsPanel returns true, ShowAnims becomes the rewards window's close callback;
    /// otherwise it runs at once.
    /// </summary>
    public void ShowRewardsPanel()
    {
        if (RewardsController.Instance.SetRewardsPanel())
            _rewardPanel.Show(ShowAnims);
        else
            ShowAnims();
    }

    void ShowAnims()
    {
		// A missing GameFinished key reads as 0, so the banner appears only once the flag is 1.
		if (PlayerPrefs.GetInt("GameFinished") == 1) {
			ShowMapComingSoon();
		}
		ActivateAnimationForNewPieces();
		// The offer shows while crystal bonus time is active and not yet marked shown, with
		// CheckPassedQuest as its callback.
		if (PlayerData.Instance.CrystalBonusTimeActive && PlayerPrefs.GetInt("BonusTimeCrystalShown", 0) == 0) {
			offerPopup.ShowBonusTime(CheckPassedQuest);
		} else {
			CheckPassedQuest();
		}
    }

	private void CheckPassedQuest()
	{
		// Clearing passedQuest makes the after-quest tutorial play once per passed quest.
		if (GameStateManager.Instance.passedQuest) {
			_tutorialAfterQuest.Show(ShowPopups);
			GameStateManager.Instance.passedQuest = false;
		} else {
			ShowPopups();
		}
	}
	
	private void ShowPopups() {
		ShowStarterPackPopup();
		starterPackPopup.ShowLastChance();

		// liveBuyShow is a one-shot request: the lives panel opens once and the flag is cleared.
		if (GameStateManager.Instance.liveBuyShow) {
			_livesBuyPanel.Show();
			GameStateManager.Instance.liveBuyShow = false;
		}
	}
	
	/// <summary>
	/// The banner shows on each visit once the game is finished, but its slide-in runs only until
	/// GameFinishedPlay is 1; the screen stays locked one second before the slide and one during
	/// it.
	/// </summary>
	public void ShowMapComingSoon() {
		_mapComingSon.SetActive(true);
		_ComingText.text = LanguageManager.Instance.GetTextValue("coming_Text");
		
		if (PlayerPrefs.GetInt("GameFinishedPlay") != 1) {
			ScreenLock.Instance.Activate(false);
			LeanTween.delayedCall(1f, AnimateMapComingSoon);
		}
	}
	
	/// <summary>
	/// Activates the pieces CheckForOpenPieces left in Received.
	/// </summary>
	private void ActivateAnimationForNewPieces()
	{
		foreach (var piece in piecesList)
		{
			if (piece.State == AddContentState.Received)
			{
				piece.Activate();
			}
		}
	}

	public void ShowStarterPackPopup() {
		ServerConfig.StarterPackSettingsDO starterPack = ServerConfig.Instance.Config.StarterPack;
		if (starterPack.Enabled) {
			// The starter pack waits until the Map17 piece's stored state is at least PopupShown. It
			// appears only if no "StarterPackShown" date is stored yet.
			if (PlayerPrefs.GetInt("MapPieceState_Map17", 0) >= (int)AddContentState.PopupShown) {
				if (!PlayerPrefsUtils.HasDateTime("StarterPackShown")) {
					// Closing this first showing reveals the starter pack button.
					starterPackPopup.Show(() => { starterPackButton.SetActive(true); });
					AnalyticsController.Instance.RegisterOpenStore("Starter", "MapFirst");
				}
			}
		}
	}
	
	public void OnStarterPackButtonClick() {
		starterPackPopup.Show(null);
		AnalyticsController.Instance.RegisterOpenStore("Starter", "Map");
	}
	
	void AnimateMapComingSoon()
	{
		// Starts the banner at x 460 and eases it to 360 over one second; the flag saved below
		// stops later visits from replaying this.
		_mapComingSon.transform.localPosition = new Vector2(460f, _mapComingSon.transform.localPosition.y);
		LeanTween.moveLocalX(_mapComingSon, 360f, 1f).setEase(LeanTweenType.easeOutCubic);
		PlayerPrefs.SetInt("GameFinishedPlay", 1);
		LeanTween.delayedCall(1f, () => {
			ScreenLock.Instance.Deactivate();
		});
	}

    public void OnDestroy()
    {
        WindowManager.Instance.OnMapWindowClose.RemoveListener(OnBackButtonClick);
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
		PlayerData.Instance.UpdateSpinsCount -= UpdateSpinsCountText;
		ShopManager.Instance.onShowLastChance -= starterPackPopup.ShowLastChance;
    }

	/// <summary>
	/// Re-evaluates each piece in place through UpdateState.
	/// </summary>
	public void RefreshMap()
	{
		foreach (var piece in piecesList)
		{
			piece.UpdateState();
		}
	}

    #region Button clicks

    public void OnShopButtonClick(string fromScreen)
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
        AnalyticsController.Instance.RegisterOpenStore("Shop", fromScreen);
        WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_MAP);
    }
    public void OnShopButtonClick()
    {
		OnShopButtonClick("Map");
    }

	/// <summary>
	/// Also called from Awake and at the end of the totems zoom.
	/// </summary>
	public void OnTotemsButtonClick() {
        WindowManager.Instance.SetCurrentWindow(WindowName.TOTEMS_PANEL);
		_totemsPanel.Show();
		SetObjectStateForTotem(false);
	}

	/// <summary>
	/// TotemHand calls this after three blocked spin attempts.
	/// </summary>
	public void OnBuyTotemsButtonClick() {
		_totemsPanel.ClearGirls();
		_totemsPanel.GetMoreSpins();
	}
	
    public void OnBuyLivesButtonClick()
    {
        // With unlimited lives the panel stays closed and a blocked sound plays.
        if (!LivesController.Instance.IsLivesUnlimited) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
            _livesBuyPanel.Show();
        } else {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
        }
    }

    /// <summary>
    /// Also the OnMapWindowClose listener added in Start, so that event loads the Main scene.
    /// </summary>
    public void OnBackButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        WindowManager.Instance.LoadSceneWithFade("Main");
    }

	public GameObject developerButton1;
	public GameObject developerButton2;
	public GameObject developerButton3;
	
    public void OnDeveloperMapButtonClick()
    {
        _developerMapPanel.gameObject.SetActive(true);
    }
	
    public void OnDeveloperAdsButtonClick()
    {
        _developerAdsPanel.gameObject.SetActive(true);
    }
	
    public void OnComingSonButtonClick()
    {
	    _messagePopup.PopupInfo(
		    LanguageManager.Instance.GetTextValue("coming_Info"),
		    LanguageManager.Instance.GetTextValue("coming_Title")
	    );
        _messagePopup.gameObject.SetActive(true);
    }
	
    public void OnDeveloperTotemButtonClick()
    {
        _developerTotemPanel.gameObject.SetActive(true);
    }

    // Check is next video coin can be gained
    public bool RewardedVideoAvailable()
    {
		// With no stored launch time the video is available; otherwise server time since it must
		// exceed VideoCoinsDelay seconds, e.g. a delay of 60 with 61 s elapsed gives true and
		// exactly 60 gives false.
		if (!PlayerPrefsUtils.HasDateTime("LastInterstitialLaunch")) {
			return true;
		}
		
		DateTime lastLaunch = PlayerPrefsUtils.GetDateTime("LastInterstitialLaunch");
		TimeSpan timeDelta = ConsoleUtils.Instance.ServerTime.Subtract(lastLaunch);
		
		return timeDelta.TotalSeconds > ServerConfig.Instance.Config.Ads.VideoCoinsDelay;
    }

	public void SetObjectStateForTotem (bool state) {
		foreach (var obj in objectsToDisable)
		{
			obj.SetActive(state);
		}
	}
	
	#endregion
	
	public void ShowStartLevelPopup()
	{
		startLevelPopup.Show();
	}

	/// <summary>
	/// Moves the window to -cameraPoint × 10 while scaling it to 10 over one second, e.g. a point
	/// (0.3, -0.2) moves it to (-3, 2, 0). Unless isTotems, Levels loads meanwhile with activation
	/// held until the move completes; for totems the panel opens and the transform resets instead.
	/// The screen stays locked throughout and fades halfway.
	/// </summary>
	public void PlayCameraAnimation(Vector3 cameraPoint, bool isTotems = false) 
	{
		float scaleRate = 10f;
		float duration = 1f;
		Vector3 position = new Vector3(-cameraPoint.x * scaleRate, -cameraPoint.y * scaleRate, 0);

		AsyncOperation loading = null;
		if (!isTotems) {
			loading = SceneManager.LoadSceneAsync("Levels");
			loading.allowSceneActivation = false;
		}

		ScreenLock.Instance.Activate(false);
		LeanTween.move(Instance.gameObject, position, duration).setEase(LeanTweenType.easeInExpo).
		setOnComplete(delegate {
			if (!isTotems) {
				loading.allowSceneActivation = true;
			} else {
				OnTotemsButtonClick();
				ClearCameraAnimation();
			}
			ScreenLock.Instance.Deactivate();
		});
		LeanTween.scale(
            Instance.gameObject.GetComponent<RectTransform>(), 
            new Vector3(scaleRate, scaleRate, 1), 
            duration
        ).setEase(LeanTweenType.easeInExpo);
		LeanTween.delayedCall(duration / 2, ScreenLock.Instance.FadeScreen);
	}

	/// <summary>
	/// Undoes the zoom's position and scale 0.1 s later.
	/// </summary>
	public void ClearCameraAnimation() {
		LeanTween.delayedCall(0.1f, () => {
			Instance.transform.position = Vector3.zero;
			Instance.transform.localScale = Vector3.one;
		});
	}

	/// <summary>
	/// Success plays the purchase sound and uses the success texts; failure uses the error texts
	/// with no sound.
	/// </summary>
	public void ShowPurchasePopup(bool success)
	{
		if(success)
		{
			Singleton<AudioController>.Instance.PlaySound(SoundType.ShopBuy);
		}
		_messagePopup.PopupInfo(
			LanguageManager.Instance.GetTextValue(success?"info_PurchaseSuccess":"info_PurchaseFail"),
			LanguageManager.Instance.GetTextValue(success?"message_Title":"util_error"),
			null,
			null,
			false,
			true
		);
	}
    
	/// <summary>
	/// The int is cast to BoosterType, so it must match that enum's values.
	/// </summary>
	public void OnBoostersBuyPopup(int boosterType)
	{
		boostersPopup.Show((BoosterType)boosterType);
	}
			
}
