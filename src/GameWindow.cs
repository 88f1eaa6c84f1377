/*
 * Runs the in-game HUD for one level. It picks a header mode from the level's type, runs per-frame
 * coroutines that turn score or time into star fills and text, and routes winning, losing,
 * pausing, restarting and exiting to popups and scene loads. UpdateAppearance must run before
 * OnEnable can restart any coroutine, because it sets LevelAddInfo, LevelType and the initialized
 * flag. StartCountdown then starts timers that wait for GameManager's GameStarted. The star
 * counter animatedStarNum is shared by the modes: it counts up as stars fill in score mode and
 * down as stars fly away in time-attack mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Firebase.Analytics;
using SmartLocalization;

public class GameWindow : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recent instance; other classes reach the window through it.
	/// </summary>
	public static GameWindow Instance;

	[SerializeField] Canvas gameCanvas;
	[SerializeField] Text goalToAchieve;
	[SerializeField] Text goalToAchieveNum;
	[SerializeField] Text currentState;
	[SerializeField] Text currentStateNum;
	[SerializeField] RectTransform currentStateRect;
	[SerializeField] RectTransform currentStateNumRect;
	[SerializeField] Image backFrameL;
	[SerializeField] Image backFrameR;
	[SerializeField] GameObject leftTextContainer;

	[SerializeField] OfferPopup _offerPopup;
	[SerializeField] PopUp _messagePopup;
	[SerializeField] PauseWindow _pauseWindow;
	[SerializeField] WinPanel _winPanel;
	[SerializeField] EndGamePanel _endGamePanel;
	[SerializeField] LivesAwayPanel _livesTakeAwayPanel;
	[SerializeField] DeveloperPanel _developerPanel;
	[SerializeField] AdvancedInfoPopup _advancedInfoPopup;
	[SerializeField] BoostersBuyPopup _boostersPopup;

	[SerializeField] Image _backgroundL;
	[SerializeField] Image _backgroundR;
	[SerializeField] Image _leftLabel;
	[SerializeField] Image _rightLabel;
	[SerializeField] Image _trayBack;
	[SerializeField] Image _boostersBack;

	[SerializeField] GameObject _bonusImage;
	[SerializeField] Text   _bonusAmountText;

	[SerializeField] RectTransform LeftLabelTransform;
	[SerializeField] RectTransform RightLabelTransform;
	[SerializeField] RectTransform LeftTextContainer;
	[SerializeField] RectTransform RightTextContainer;

	[SerializeField] Freezer freezer;

	/// <summary>
	/// Three star images indexed 0 to 2; score mode fills them in order, and time-attack mode
	/// removes star 2 and then star 1.
	/// </summary>
	[SerializeField] Image[] stars = new Image[3];
	[SerializeField] GameObject[] trayBlockers;
	[SerializeField] Transform tintCanvas;
	[SerializeField] RectTransform tintImage;
	[SerializeField] Transform boostersContainer;

	public Canvas boostersContainerCanvas;
	public GameObject developerButton;
	public Button pauseButton;

	/// <summary>
	/// Captured in UpdateAppearance and reused by the win screen and the offer checks.
	/// </summary>
	int _episodeIndex, _levelIndex;
	public int CurrentScore { get; set; }
	public float TimeElapsed { get; set; }
	/// <summary>
	/// Counts down only in LimitedTime levels and starts at LevelAddInfo.ThreeStar seconds.
	/// </summary>
	public float TimeLeft { get; private set; }
	/// <summary>
	/// Guards AnimateDeadline so the looping tweens start once, until CancelDeadline clears the
	/// flag.
	/// </summary>
	bool animatingDeadline = false;

	public LevelAddInfo LevelAddInfo { get; private set; }
	public LevelType LevelType { get; private set; }

	public bool IsPaused { get; set; }
	/// <summary>
	/// OnEnable restarts the mode coroutines only once this is true, since LevelType and
	/// LevelAddInfo are unset before UpdateAppearance.
	/// </summary>
	public bool initialized = false;

	/// <summary>
	/// Added to every time-attack threshold and to the goal time shown.
	/// </summary>
	private TimeSpan bonusTime = TimeSpan.FromSeconds(0);
	/// <summary>
	/// In score mode, the index of the next star to celebrate; in time-attack mode, the index of
	/// the star that may fly away next.
	/// </summary>
	private int animatedStarNum = 0;

	/// <summary>
	/// IDs of the looping deadline tweens, kept so CancelDeadline can stop them.
	/// </summary>
	List <int> animIds = new List<int>();

	/// <summary>
	/// Saved by ActivateBoosterTint and restored by DeactivateBoosterTint.
	/// </summary>
	private Transform boostersOrigParent;
	private Transform trayOrigParent;

	/// <summary>
	/// Becomes true only when a tint fade-in completes; both deactivate methods return early while
	/// it is false, so an undo never runs before its setup.
	/// </summary>
	private bool tinted;

	public void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Keeps the screen awake during play (OnDestroy restores it) and treats the window-close event
	/// as a pause press. Game results arrive through OnFinishGame.
	/// </summary>
	private void Start () {

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ApplyGameStyle ();

		ScreenLock.Instance.BrightenScreen ();
		LoadingScreen.Instance.HidePanel ();

		WindowManager.Instance.OnGameWindowClose.AddListener (OnPauseButtonClick);

		if (GameManager.Instance != null) {
			GameManager.Instance.SetFinishedGameHandler (OnFinishGame);
		}
		developerButton.SetActive (Singleton<BuildTypeSettings>.Instance.developerBuild);

    }

	/// <summary>
	/// A true result is a win.
	/// </summary>
	private void OnFinishGame (bool result) {
		if (result) {
			ShowWinPanel ();
		} else {
			ShowEndGamePanel ();
		}
	}

	/// <summary>
	/// Disabling a MonoBehaviour stops its coroutines, so enabling it again restarts the loop that
	/// matches the level type.
	/// </summary>
	public void OnEnable () {
		if (initialized) {
			if (LevelType == LevelType.Standart) {
				StartCoroutine (UpdateScoreStandart ());
			} else if (LevelType == LevelType.StarsForTime) {
				StartCoroutine (UpdateScoreTimeAttack ());
			} else if (LevelType == LevelType.LimitedTime) {
				StartCoroutine (UpdateTimeLeft ());
			}
		}
		SetTraySize();
	}

	/// <summary>
	/// On screens with a ratio below 1.5, such as 4:3 (about 1.33), the tray, labels and text
	/// containers shrink to 85%, the containers get a width delta of -250, and GameManager
	/// recomputes the tray coordinates.
	/// </summary>
	void SetTraySize () {
		if (WindowManager.Instance.ScreenRatio < 1.5f) {
			_trayBack.transform.localScale = new Vector3 (0.85f, 0.85f, 1f);
			LeftLabelTransform.localScale = new Vector3 (0.85f, 0.85f, 1f);
			RightLabelTransform.localScale = new Vector3 (0.85f, 0.85f, 1f);
			LeftTextContainer.localScale = new Vector3 (0.85f, 0.85f, 1f);
			RightTextContainer.localScale = new Vector3 (0.85f, 0.85f, 1f);
			LeftTextContainer.sizeDelta = new Vector2 (-250f, LeftTextContainer.sizeDelta.y);
			RightTextContainer.sizeDelta = new Vector2 (-250f, LeftTextContainer.sizeDelta.y);
			GameManager.Instance.SetMinTrayCoords ();
		}
	}

	public void EnableBoostersPanel (bool enable) {
		boostersContainer.gameObject.SetActive (enable);
	}

	void ApplyGameStyle () {

		var style = GameWindowStyle.Instance.ChooseStyle ();

		_backgroundL.sprite = style.backgroundSprite;
		_backgroundR.sprite = style.backgroundSprite;

		backFrameL.color = style.panelColor;
		backFrameR.color = style.panelColor;

		_leftLabel.color = style.auxColor;
		_rightLabel.color = style.auxColor;

		_trayBack.color = style.auxColor;
		_boostersBack.color = style.auxColor;
	}

	/// <summary>
	/// Resets the HUD for the selected level. Bonus and totem episodes use fixed storage numbers
	/// instead of the selected episode, and unknown level types fall back to the score header.
	/// </summary>
	public void UpdateAppearance () {
		
		// Stops any score or timer loop from a previous level so two loops never write the same
		// text.
		StopAllCoroutines ();
		IsPaused = false;
        

        animatedStarNum = 0;

		currentStateNum.gameObject.SetActive (true);
		leftTextContainer.SetActive (true);
		goalToAchieveNum.gameObject.SetActive (true);

		foreach (var blocker in trayBlockers) {
			blocker.SetActive (false);
		}

		if (GameStateManager.Instance.isBonusEpisode) {
			_episodeIndex = LevelsStorage.BonusEpisodeNum;
		} else if (GameStateManager.Instance.isTotemEpisode) {
			_episodeIndex = LevelsStorage.TotemEpisodeNum;
		} else
			_episodeIndex = GameStateManager.Instance.SelectedEpisode;

		_levelIndex = GameStateManager.Instance.SelectedLevel;

		LevelAddInfo = LevelsStorage.Instance.GetLevelAddInfo (_episodeIndex, _levelIndex);
		LevelType = (LevelType)LevelAddInfo.Type;

		switch (LevelType) {
			case (LevelType.Standart):
				SetStandartHeader ();
				break;

			case (LevelType.StarsForTime):
				SetTimeAttackHeader ();
				break;

			case (LevelType.LimitedTime):
				SetLimitedTimeHeader ();
				break;

			default:
				SetStandartHeader ();
				break;
		}

		initialized = true;

		TutorialController.Instance.StartTutorial ();
	}

	/// <summary>
	/// Turns on the first n blockers; UpdateAppearance turns them all off beforehand.
	/// </summary>
	public void SetTrayBlockers (int blockers) {

		for (int i = 0; i < blockers; i++) {

			trayBlockers [i].SetActive (true);
		}
	}

	/// <summary>
	/// Standard levels have no countdown; their score loop starts from SetStandartHeader.
	/// </summary>
	public void StartCountdown () {
		if (LevelType == LevelType.LimitedTime)
			StartCountdownLimitedTime ();
		else if (LevelType == LevelType.StarsForTime)
			StartCountdownTimeAttack ();
	}

	/// <summary>
	/// Removes every listener on the shared close event, not only the one added in Start.
	/// </summary>
	public void OnDestroy () {
		WindowManager.Instance.OnGameWindowClose.RemoveAllListeners ();
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>
	///  UI BUTTONS
	/// </summary>

	public void OnDeveloperButtonClick () {
		_developerPanel.gameObject.SetActive (true);
	}

	/// <summary>
	/// Does nothing while the button is disabled or before the game starts. With no chips left it
	/// starts the level-complete window; the pause window opens only when no chips are moving and
	/// the level is not finished.
	/// </summary>
	public void OnPauseButtonClick () {
		if (!pauseButton.interactable)
			return;

		if (!GameManager.Instance.GameStarted)
			return;

		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick,false);

		if (GameManager.Instance.Level.ChipsCount() == 0) {
			StartCoroutine (GameManager.Instance.ShowLevelCompleteWindow (true));
		}
		if (!GameManager.Instance.HasMovingChips && !GameManager.Instance.IsFinishedLevel) {
			IsPaused = true;

			_pauseWindow.Show ();
			BoostersController.Instance.OnPauseClick.Invoke ();
			WindowManager.Instance.SetCurrentWindow (WindowName.PAUSE_WINDOW);
		}
	}

	public void ShowLivesPanel (LivesAwayPanel.Stat _stat) {
		_livesTakeAwayPanel.Show (_stat);
	}

	/// <summary>
	/// Stops the timers and the deadline effect, then picks the result screen. Bonus episodes show
	/// the map-piece popup, preceded by the bonus-time offer on listed level numbers; totem
	/// episodes show the totem info; other levels show the win panel.
	/// </summary>
	void ShowWinPanel () {
		
		StopAllCoroutines ();
		CancelDeadline ();

		if (GameStateManager.Instance.isBonusEpisode) {
			if (OfferController.Instance.crystalBonusTimeLevelNum.Contains (_levelIndex)) {
				_offerPopup.ShowBonusTime (() => {
					_advancedInfoPopup.Show (GameStateManager.Instance.MapPiece, true);
				});
			} else
				_advancedInfoPopup.Show (GameStateManager.Instance.MapPiece, true);
		} else if (GameStateManager.Instance.isTotemEpisode)
			_advancedInfoPopup.ShowForTotems ();
		else
			_winPanel.Show (ShowWinPanelCallback);
	}

	/// <summary>
	/// Any action other than RESTART loads the Levels scene.
	/// </summary>
	void ShowWinPanelCallback (ResultActionType action) {
		switch (action) {
			case (ResultActionType.RESTART):
				GameManager.Instance.Restart ();
				break;

			default:
				WindowManager.Instance.LoadSceneWithFade ("Levels");
				break;
		}
	}

	/// <summary>
	/// Pauses, locks input and shakes the board; after 0.4 s it passes the end panel's Show to the
	/// tutorial controller's lose handling.
	/// </summary>
	void ShowEndGamePanel () {
		IsPaused = true;
		ScreenLock.Instance.Activate (false);
		GameManager.Instance.shaker.Shake ();
		LeanTween.delayedCall (0.4f, () => {
			TutorialController.Instance.OnLose (_endGamePanel.Show);
		});
	}

	/// <summary>
	/// With no lives left it sets the life-purchase flag, loads Levels and returns false; otherwise
	/// it resets and restarts the level.
	/// </summary>
	public bool RestartGame () {
		if (LivesController.Instance.LivesCount > 0) {
			GameManager.Instance.ResetLevel ();
			GameManager.Instance.Restart ();
			return true;
		}
		else {
			GameStateManager.Instance.liveBuyShow = true;
			WindowManager.Instance.LoadSceneWithFade ("Levels");
			return false;
		}
	}

	public void ExitGame () {
		// The life-purchase screen is flagged when fewer than one life remains; bonus and totem
		// episodes return to Map, other levels to Levels.
		GameStateManager.Instance.liveBuyShow = LivesController.Instance.LivesCount < 1;

		if (GameStateManager.Instance.isBonusEpisode || GameStateManager.Instance.isTotemEpisode)
			WindowManager.Instance.LoadSceneWithFade ("Map");
		else
			WindowManager.Instance.LoadSceneWithFade ("Levels");
	}

	/// <summary>
	/// With addTime, TimeLeft grows by the server-configured amount and the deadline pulse stops;
	/// UpdateTimeLeft starts it again if ten seconds or less remain.
	/// </summary>
	public void ContinueGame (bool addTime = false) {
		IsPaused = false;
		if (addTime) {
			TimeLeft += Singleton<ServerConfig>.Instance.Config.Common.ContinueGameAddedTime;
			CancelDeadline ();
		}
	}

	/// <summary>
	/// In StarsForTime levels the bonus subtracts cCntT seconds from the elapsed time, clamped at
	/// 0, which may bring stars back. In LimitedTime levels it adds cCntT to TimeLeft instead.
	/// </summary>
	public void RecieveTimeBonus () {

		if (LevelType == LevelType.StarsForTime) {
			TimeElapsed -= Singleton<ServerConfig>.Instance.Config.cCntT;

			if (TimeElapsed < 0)
				TimeElapsed = 0;

			UpdateStarsTimeBonus ();
		} else if (LevelType == LevelType.LimitedTime) {
			TimeLeft += Singleton<ServerConfig>.Instance.Config.cCntT;
			CancelDeadline ();
		}
	}

	/// <summary>
	/// For LimitedTime, elapsed time is the starting time minus the time left. For example,
	/// ThreeStar 90 and TimeLeft 25.6 give (int)64.4 = 64; if added time lifts TimeLeft above the
	/// start, the result clamps to 0.
	/// </summary>
	public int GetTimeElapsed () {
		if (LevelType == LevelType.LimitedTime)
			return Mathf.Max(0, (int)(LevelAddInfo.ThreeStar - TimeLeft));
		else
			return (int)TimeElapsed;
	}

	public void SetBoosterTintState (bool value) {
		if (value) {
			ActivateBoosterTint ();
		} else {
			DeactivateBoosterTint ();
		}
	}

	/// <summary>
	/// Moves the boosters panel and the tray under the tint canvas as its last children so they
	/// draw above the tint, and lifts chips in the tray to ChipsOverTint. Input stays locked until
	/// the 0.2 s fade to half alpha ends.
	/// </summary>
	void ActivateBoosterTint () {
		ScreenLock.Instance.Activate (false);
		tintCanvas.gameObject.SetActive (true);
		boostersOrigParent = boostersContainer.parent;
		boostersContainer.SetParent(tintCanvas);
		boostersContainerCanvas.sortingLayerName = "UI";
		boostersContainer.SetAsLastSibling();

		trayOrigParent = _trayBack.transform.parent;
		_trayBack.transform.SetParent(tintCanvas);
		_trayBack.transform.SetAsLastSibling();
		foreach (var chip in GameManager.Instance.GetChips.Values) {
			if (chip.InsideTray)
				chip.SetSortingLayer ("ChipsOverTint");
		}

		LeanTween.alpha (tintImage, 0.5f, 0.2f).setOnComplete (()=> {
			ScreenLock.Instance.Deactivate ();
			tinted = true;
		});
	}

	/// <summary>
	/// Reverses ActivateBoosterTint after a 0.2 s fade-out, restoring parents, canvas layer and
	/// chip layers, then unlocks input.
	/// </summary>
	void DeactivateBoosterTint () {
		if (!tinted)
			return;
		ScreenLock.Instance.Activate (false);
		LeanTween.alpha (tintImage, 0f, 0.2f).setOnComplete (()=> {
			boostersContainer.SetParent(boostersOrigParent);
			boostersContainer.SetAsLastSibling();
			boostersContainerCanvas.sortingLayerName = "ModalWindow";
			_trayBack.transform.SetParent(trayOrigParent);
			_trayBack.transform.SetAsLastSibling();
			tintCanvas.gameObject.SetActive (false);
			foreach (var chip in GameManager.Instance.GetChips.Values) {
				if (chip.InsideTray)
					chip.SetSortingLayer ("MovingChip");
			}
			ScreenLock.Instance.Deactivate ();
			tinted = false;
		});
	}

	/// <summary>
	/// The zero-length fade sets the tint to half alpha at once, and both canvases move to
	/// ChipsOverTint to draw above it.
	/// </summary>
	public void ActivateExplosionTint () {
		tintCanvas.gameObject.SetActive (true);
		gameCanvas.sortingLayerName = "ChipsOverTint";
		boostersContainerCanvas.sortingLayerName = "ChipsOverTint";
		LeanTween.alpha (tintImage, 0.5f, 0f).setOnComplete (()=> {
			tinted = true;
		});
	}

	public void DeactivateExplosionTint () {
		if (!tinted)
			return;
		LeanTween.alpha (tintImage, 0f, 0.5f).setOnComplete (()=> {
			gameCanvas.sortingLayerName = "Default";
			boostersContainerCanvas.sortingLayerName = "ModalWindow";
			tintCanvas.gameObject.SetActive (false);
			tinted = false;
		});
	}

	/// <summary>
	/// Sets IsPaused, which halts the time loops while the purchase popup is open.
	/// </summary>
	public void OpenBoostersBuyPopup (BoosterType type) {
		_boostersPopup.Show (type, true);
		IsPaused = true;
	}

	/// <summary>
	/// Header settings
	/// </summary>

	public void SetStandartHeader () {
		CurrentScore = 0;
		stars [0].fillAmount = 0f;
		stars [1].gameObject.SetActive (false);
		stars [2].gameObject.SetActive (false);
		goalToAchieveNum.gameObject.SetActive (true);

		goalToAchieve.text = LanguageManager.Instance.GetTextValue ("target_Score");
		goalToAchieve.alignment = TextAnchor.MiddleRight;
		goalToAchieveNum.text = LevelAddInfo.ThreeStar.ToString ();

		currentState.text = LanguageManager.Instance.GetTextValue ("current_Score");
		currentStateNum.alignment = TextAnchor.MiddleLeft;
		StartCoroutine (UpdateScoreStandart ());
	}

	/// <summary>
	/// Runs until stopped, updating the score text and the stars once per frame.
	/// </summary>
	IEnumerator UpdateScoreStandart () {
		while (true) {
			yield return new WaitForEndOfFrame ();
			currentStateNum.text = CurrentScore.ToString ();
			CheckStarsStandart ();
		}
	}

	/// <summary>
	/// The thresholds nest. Below OneStar, star 0 fills partly; past it, star 1 appears and fills
	/// toward TwoStar, and likewise for star 2. At ThreeStar the goal becomes the three-star
	/// message and its number is hidden.
	/// </summary>
	void CheckStarsStandart () {
		if (CurrentScore >= LevelAddInfo.OneStar) {
			stars [0].fillAmount = 1f;
			stars [1].gameObject.SetActive (true);
			if (CurrentScore >= LevelAddInfo.TwoStar) {
				stars [1].fillAmount = 1f;
				stars [2].gameObject.SetActive (true);
				if (CurrentScore >= LevelAddInfo.ThreeStar) {
					stars [2].fillAmount = 1f;
					goalToAchieve.text = LanguageManager.Instance.GetTextValue ("got_3stars");
					goalToAchieve.alignment = TextAnchor.LowerCenter;
					goalToAchieveNum.gameObject.SetActive (false);
				} else
					stars [2].fillAmount = GetStarFill (CurrentScore,LevelAddInfo.ThreeStar,LevelAddInfo.TwoStar);
			} else
				stars [1].fillAmount = GetStarFill (CurrentScore,LevelAddInfo.TwoStar,LevelAddInfo.OneStar);
		} else
			stars [0].fillAmount = GetStarFill (CurrentScore,LevelAddInfo.OneStar);
		CheckAndAnimStar ();
	}

	/// <summary>
	/// Maps progress between threshold and max onto fills from 0.3 to 0.7, so a partial star never
	/// looks full, while zero progress stays empty. For example, current 150, max 200 and threshold
	/// 100 give 0.5, and 0.3 + 0.5 * 0.4 = 0.5.
	/// </summary>
	float GetStarFill (int current, int max, int threshold = 0) {
		var fillValue = (float)(current - threshold) / (max - threshold);
		if (fillValue == 0)
			return fillValue;
		else
			return 0.3f + fillValue * 0.4f;
	}

	/// <summary>
	/// Celebrates at most one star per call, in order: a full star scales to 1.7 and back while
	/// spinning, and the counter advances so it never repeats.
	/// </summary>
	void CheckAndAnimStar () {
		if (animatedStarNum < stars.Length) {
			if (stars [animatedStarNum].fillAmount >= 1f) {
				float animDuration = 0.4f;
				float animAmplitude = 1.7f;
				var starToAnim = stars [animatedStarNum].gameObject;
				LeanTween.scale (starToAnim,new Vector3(animAmplitude,animAmplitude,1f),animDuration).setLoopPingPong(1).setEase(LeanTweenType.easeOutExpo);
				LeanTween.rotateAroundLocal (starToAnim, Vector3.forward, 360f, animDuration * 2f).setEase (LeanTweenType.easeInOutCubic);
				animatedStarNum++;
			}
		}
	}

	/// <summary>
	/// The goal is the ThreeStar time plus the bonus, built as a DateTime from zero and formatted
	/// mm:ss, so 95 s shows 01:35. Stars 1 and 2 are shown, and the counter of 2 makes star 2 the
	/// first allowed to fly away.
	/// </summary>
	public void SetTimeAttackHeader () {
		var goalTotalTime = new DateTime ().AddSeconds (LevelAddInfo.ThreeStar) + bonusTime;
		goalToAchieve.text = LanguageManager.Instance.GetTextValue ("target_Time");
		goalToAchieve.alignment = TextAnchor.LowerRight;
		goalToAchieveNum.text = goalTotalTime.ToString ("mm:ss");

		TimeElapsed = 0f;
		currentState.text = LanguageManager.Instance.GetTextValue ("current_Time");
		currentStateNum.text = "00:00";

		for (int i = 1; i < stars.Length; i++) {
			stars [i].gameObject.SetActive (true);
		}
		animatedStarNum = 2;
	}

	/// <summary>
	/// While crystal bonus time is active the freezer runs first, and its callback starts the
	/// timer.
	/// </summary>
	private void StartCountdownTimeAttack () {
		if (PlayerData.Instance.CrystalBonusTimeActive) {
			freezer.ActivateFreeze (LevelType, () => {
				StartCoroutine (UpdateScoreTimeAttack ());
			});
		} else {
			StartCoroutine (UpdateScoreTimeAttack ());
		}
	}

	/// <summary>
	/// Waits for the game to start, then adds frame time to TimeElapsed while unpaused and
	/// refreshes the clock and stars every frame.
	/// </summary>
	IEnumerator UpdateScoreTimeAttack () {
		while (!GameManager.Instance.GameStarted) {
			yield return new WaitForEndOfFrame ();
		}

		while (true) {
			yield return new WaitForEndOfFrame ();
			if (!IsPaused) {
				TimeElapsed += Time.deltaTime;
			}
			DateTime time = new DateTime ().AddSeconds ((int)TimeElapsed);
			currentStateNum.text = time.ToString ("mm:ss");
			CheckStarsTimeAttack ();		
		}
	}

	/// <summary>
	/// Here the thresholds are the latest times for each grade. Past ThreeStar plus the bonus, star
	/// 2 flies away and the goal shows the TwoStar time; past TwoStar, star 1 goes and the one-star
	/// message replaces the goal. AnimStarDisappear ignores the repeats that come from calling this
	/// every frame.
	/// </summary>
	void CheckStarsTimeAttack () {
		if (TimeElapsed >= LevelAddInfo.ThreeStar + bonusTime.TotalSeconds) {
			if (TimeElapsed >= LevelAddInfo.TwoStar + bonusTime.TotalSeconds) {
				AnimStarDisappear (1);
				goalToAchieve.text = LanguageManager.Instance.GetTextValue ("get_1stars");
				goalToAchieve.alignment = TextAnchor.LowerCenter;
				goalToAchieveNum.gameObject.SetActive (false);
			} else {
				AnimStarDisappear (2);
				var goalTotalTime = new DateTime ().AddSeconds (LevelAddInfo.TwoStar) + bonusTime;
				goalToAchieve.text = LanguageManager.Instance.GetTextValue ("target_Time");
				goalToAchieveNum.text = goalTotalTime.ToString ("mm:ss");
			}
		}
	}

	/// <summary>
	/// Only the star matching the counter may leave, so each star flies away once while lit, even
	/// though the check runs every frame.
	/// </summary>
	void AnimStarDisappear (int starNum) {
		if (animatedStarNum < 1)
			return;
		if (animatedStarNum != starNum)
			return;
		float approxAnimDuration = 1f;
		var starToAnim = stars [starNum].gameObject;
		Vector2 starInitPos = starToAnim.transform.localPosition;
		var starOrigParent = starToAnim.transform.parent;
		// Lowered before the tween starts so the next frame's check no longer matches this star.
		animatedStarNum--;

		// The completion callback hides the star and puts back its parent and position, so
		// UpdateStarsTimeBonus can show it again in place.
		starToAnim.transform.SetParent (this.transform);
		LeanTween.rotateAroundLocal (starToAnim, Vector3.forward, 360f, approxAnimDuration / 2f).setEase (LeanTweenType.easeInCubic);
		LeanTween.moveY (starToAnim, starInitPos.y + 8f, approxAnimDuration).setEase (LeanTweenType.easeInBack);
		LeanTween.moveX (starToAnim, starInitPos.x + 3f, approxAnimDuration).setEase (LeanTweenType.easeInCubic).setOnComplete (() => {
			starToAnim.SetActive (false);
			starToAnim.transform.SetParent (starOrigParent);
			starToAnim.transform.localPosition = starInitPos;
		});
	}

	/// <summary>
	/// After a bonus lowers TimeElapsed, shows again each star whose deadline has not passed and
	/// sets the counter to match. For example, elapsed time below TwoStar but above ThreeStar gives
	/// a counter of 1.
	/// </summary>
	void UpdateStarsTimeBonus () {
		
		if (TimeElapsed < (LevelAddInfo.TwoStar + bonusTime.TotalSeconds)) {
			stars [1].gameObject.SetActive (true);
			animatedStarNum = 1;
			if (TimeElapsed < (LevelAddInfo.ThreeStar + bonusTime.TotalSeconds)) {
				stars [2].gameObject.SetActive (true);
				animatedStarNum = 2;
			}
		}
	}

	/// <summary>
	/// Hides the current-state column and every star; the goal area shows the time left, starting
	/// at ThreeStar seconds.
	/// </summary>
	public void SetLimitedTimeHeader () {
		currentStateNum.gameObject.SetActive (false);
		leftTextContainer.SetActive (false);

		for (int i = 0; i < stars.Length; i++) {
			stars [i].gameObject.SetActive (false);
		}
		TimeLeft = LevelAddInfo.ThreeStar;
		DateTime time = new DateTime ().AddSeconds ((int)TimeLeft);
		goalToAchieve.text = LanguageManager.Instance.GetTextValue ("cur_TimeLeft");
		goalToAchieveNum.text = time.ToString ("mm:ss");
	}

	private void StartCountdownLimitedTime () {

		if (PlayerData.Instance.CrystalBonusTimeActive) {
			freezer.ActivateFreeze (LevelType, () => {
				StartCoroutine (UpdateTimeLeft ());
			});
		} else {
			StartCoroutine (UpdateTimeLeft ());
		}
	}

	/// <summary>
	/// Counts down while unpaused and pulses the HUD in the last ten seconds, where truncation
	/// makes 10.9 count as 10. At zero, GiveChanceBonusLevel sets IsPaused, which stops the end
	/// panel from opening again on the next frame.
	/// </summary>
	IEnumerator UpdateTimeLeft () {
		while (!GameManager.Instance.GameStarted) {
			yield return new WaitForEndOfFrame ();
		}

		while (true) {
			yield return new WaitForEndOfFrame ();
			if (!IsPaused) {
				TimeLeft -= Time.deltaTime;
			}
			DateTime time = new DateTime ().AddSeconds ((int)TimeLeft);
			goalToAchieveNum.text = time.ToString ("mm:ss");

			if ((int)TimeLeft <= 10 && TimeLeft > 0) {
				AnimateDeadline ();
			}
			if (TimeLeft <= 0 && !IsPaused) {
				GiveChanceBonusLevel ();
				CancelDeadline ();
			}
		}
	}

	/// <summary>
	/// Scales the labels up, starts looping bounce and red-colour tweens, and records their IDs for
	/// CancelDeadline.
	/// </summary>
	private void AnimateDeadline () {
		if (animatingDeadline)
			return;
		currentStateRect.transform.localScale = new Vector3(1.2f,1.3f,1f);
		currentStateNumRect.transform.localScale = new Vector3(1.2f,1.3f,1f);
		animIds.Add(LeanTween.scale (currentStateRect, new Vector3(1f,1f,1f), 0.75f).setEase (LeanTweenType.easeOutBounce).setLoopPingPong().id);
		animIds.Add(LeanTween.scale (currentStateNumRect, new Vector3(1f,1f,1f), 0.75f).setEase (LeanTweenType.easeOutBounce).setLoopPingPong().id);
		animIds.Add(LeanTween.textColor (currentStateRect, new Color (1f, 0f, 0f), 0.25f).setLoopPingPong ().id);
		animIds.Add(LeanTween.textColor (currentStateNumRect, new Color (1f, 0f, 0f), 0.25f).setLoopPingPong ().id);
		animIds.Add(LeanTween.color (backFrameL.rectTransform, new Color (1f, 0.2f, 0.2f), 0.25f).setLoopPingPong ().id);
		animIds.Add(LeanTween.color (backFrameR.rectTransform, new Color (1f, 0.2f, 0.2f), 0.25f).setLoopPingPong ().id);
		animatingDeadline = true;
	}

	/// <summary>
	/// force resets the scales and colours even when no pulse is running; the frame colour comes
	/// back from the current style.
	/// </summary>
	public void CancelDeadline (bool force = false) {
		if (!animatingDeadline && !force)
			return;
		if (animIds != null) {
			foreach (int id in animIds) {
				LeanTween.cancel (id);
			}
		}
		animIds.Clear ();
		currentStateRect.transform.localScale = Vector3.one;
		currentStateNumRect.transform.localScale = Vector3.one;
		goalToAchieve.color = new Color32(255,255,196,255);
		goalToAchieveNum.color = new Color32(255,255,196,255);
		var style = GameWindowStyle.Instance.ChooseStyle ();
		backFrameL.color = style.panelColor;
		backFrameR.color = style.panelColor;
		animatingDeadline = false;
	}

	void GiveChanceBonusLevel () {
		IsPaused = true;
		_endGamePanel.Show (true);
	}

	/// <summary>
	/// Shows the three-star offer once when it is available for this level; the popup callback
	/// marks it shown and resumes loading. A true result means the popup is open.
	/// </summary>
	public bool CheckForOfferAvailable () {
		if (OfferController.Instance.GetThreeStarsAvailable (_episodeIndex, _levelIndex) && !OfferController.Instance.GetThreeStarsShown ()) {
			_offerPopup.ShowDoubleReward (true, () => {
				OfferController.Instance.SetShownGetThreeStars ();
				GameManager.Instance.StartLoadingCoroutine ();
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the reward when the offer is completed and the "OfferUtilized" PlayerPrefs key for it
	/// is 0. The callback turns on the double reward, marks the offer used and resumes loading.
	/// </summary>
	public bool CheckForOfferCompleted () {
		if (OfferController.Instance.GetThreeStarsCompleted () && PlayerPrefs.GetInt("OfferUtilized" + OfferType.GetThreeStars,0) == 0) {
			_offerPopup.ShowDoubleReward (false, () => {
				PlayerData.Instance.CrystalDoubleRewardActive = true;
				OfferController.Instance.UtilizeGetThreeStars ();
				GameManager.Instance.StartLoadingCoroutine ();
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Choices passed to the win panel callback.
	/// </summary>
	public enum ResultActionType
	{
		RESTART,
		EXIT
	}

}
