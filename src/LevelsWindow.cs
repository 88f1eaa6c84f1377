/*
 * Runs the level-select window, reached by other code through the static Instance set in Awake.
 * StartCoroutine runs LoadLevels synchronously up to its yield, so Awake picks the colour style
 * and builds the whole strip through LevelScroll.CreateNewLevels before it returns; level elements
 * later read Instance and _currLevelStyle. Start shows at most one of the levels tutorial, quest
 * tutorial, new-episode popup or lives panel. onScrollAfterChest collects deferred level openings
 * that UpdatePositionAfterChest fires once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SmartLocalization;

public class LevelsWindow : MonoBehaviour
{
	public static LevelsWindow Instance;

	/// <summary>
	/// Holds LevelElement.OnOpen handlers queued by SetOpened while passedToNextDelay is set.
	/// </summary>
	public Action onScrollAfterChest;

	public PopUp _messagePopup;
	public AdvancedInfoPopup advancedInfoPopup;
	public StartLevelPopup startLevelPopup;
	public BoostersBuyPopup boostersPopup;
	public RateGamePopup rateGamePopup;
	public LevelScroll levelScroll;

	[SerializeField]
	private Text _titleLabelEpisode;

	[SerializeField]
	private Text _shopButtonText;

	[SerializeField]
	private DeveloperPanel _developerPanel;

	[SerializeField]
	private LivesBuy _livesByPanel;

	public TutorialLevelShow _tutorialLevel;
	public TutorialQuestShow _tutorialQuest;
	public TutorialThreeStarsChest _tutorialThreeStarsChest;

	public int _selectedEpisode = -1;
	public int _levelsCount = -1;

	[SerializeField]
	private GameObject _chainBurst;

	public WindowStyle _currLevelStyle;

	public bool touchable = false;

	public GameObject developerButton;

	public void Awake()
	{
		Instance = this;

		UpdateShopButton();
		_currLevelStyle = GameWindowStyle.Instance.ChooseStyle();

		StartCoroutine(LoadLevels());

		LeanTween.delayedCall(0.1f, () =>
		{
			touchable = true;
		});
	}

	public void Start()
	{
		ScreenLock.Instance.BrightenScreen();
		WindowManager.Instance.OnLevelWindowClose.AddListener(OnBackButtonClick);
		WindowManager.Instance.SetCurrentWindow(WindowName.LEVEL_WINDOW);
		PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;

		if (PlayerPrefs.GetInt("TutorialType" + TutorialType.Levels) == 0)
		{
			_tutorialLevel.Show();
		}// manual show open window 17-th episode
		else if (GameStateManager.Instance.SelectedEpisode == LevelsStorage.SmallQuestEpisodeNum &&
			PlayerPrefs.GetInt("TutorialType" + TutorialType.Quest) == 0)
		{
			_tutorialQuest.Show();
		}// new level
		else if (GameStateManager.Instance.openingNewEpisode)
		{
			// The one-shot flag is cleared at once, and the screen stays locked for 0.5 s before
			// the start popup opens.
			ScreenLock.Instance.Activate(false);
			GameStateManager.Instance.openingNewEpisode = false;
			LeanTween.delayedCall(0.5f, () =>
			{
				ScreenLock.Instance.Deactivate();
				startLevelPopup.Show();
			});
		}
		else if (GameStateManager.Instance.liveBuyShow)
		{
			_livesByPanel.Show();
			GameStateManager.Instance.liveBuyShow = false;
		}

		developerButton.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
	}

	//used for tutorial
	public void ScrollOff()
	{
		levelScroll._scrollRect.horizontal = false;
		levelScroll.enabled = false;
	}
	public void ScrollOn()
	{
		levelScroll._scrollRect.horizontal = true;
		levelScroll.enabled = true;
	}

	public void OnDestroy()
	{
		// RemoveAllListeners clears every listener on OnLevelWindowClose, not only the one added
		// in Start.
		WindowManager.Instance.OnLevelWindowClose.RemoveAllListeners();
		PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
	}

	private IEnumerator LoadLevels()
	{
		_selectedEpisode = GameStateManager.Instance.SelectedEpisode;
		_levelsCount = LevelsStorage.Instance.LevelCount(_selectedEpisode);

		LoadLevelsForEpisode();

		yield return new WaitForEndOfFrame();
	}

	// after closing popup
	public void RefreshLevels()
	{
		levelScroll.UpdateLevels();
	}

	/// <summary>
	/// Moves one slot past startPos, which after OnPassToNextLevel lowered it is the newly reached
	/// level. It then clears passedToNextDelay and runs the queued openings, nulling the delegate
	/// so each opening fires only once.
	/// </summary>
	public void UpdatePositionAfterChest()
	{
		levelScroll.MoveFromStart(1);
		GameStateManager.Instance.passedToNextDelay = false;

		if (onScrollAfterChest != null)
		{
			onScrollAfterChest();
			onScrollAfterChest = null;
		}
	}

	public void TutorialHide()
	{
		if (_tutorialLevel.gameObject.activeSelf)
		{
			_tutorialLevel.Hide();
		}

		if (_tutorialQuest.gameObject.activeSelf)
		{
			_tutorialQuest.Hide();
		}

		if (_tutorialThreeStarsChest.gameObject.activeSelf)
		{
			_tutorialThreeStarsChest.Hide();
		}
	}

	public void OnBuyLivesButtonClick()
	{
		if (!LivesController.Instance.IsLivesUnlimited)
		{
			Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
			_livesByPanel.Show();
		}
		else
		{
			Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
		}
	}

	public void OnShopButtonClick(string fromScreen)
	{
		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

		WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
		Singleton<AnalyticsController>.Instance.RegisterOpenStore("Shop", fromScreen);
		WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_LEVEL);
	}

	public void OnShopButtonClick()
	{
		OnShopButtonClick("Levels");
	}

	public void OnBackButtonClick()
	{
		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
		// Returns to the Map scene when MapActivated is 1, otherwise to Main.
		WindowManager.Instance.LoadSceneWithFade(PlayerPrefs.GetInt("MapActivated", 0) == 1 ? "Map" : "Main");
	}

	public void OnBoostersBuyPopup(int boosterType)
	{
		boostersPopup.Show(((BoosterType)boosterType));
	}

	public void SetChainBurst(Vector2 _position)
	{
		GameObject burst = Instantiate(_chainBurst);
		burst.transform.position = _position;
	}

	private void LoadLevelsForEpisode()
	{
		// CreateNewLevels takes a one-based episode number and subtracts one again. With zero
		// levels no strip is built, but the title is still set from StorageEpisodeId.
		_levelsCount = LevelsStorage.Instance.LevelCount(_selectedEpisode);
		if (_levelsCount > 0)
		{
			levelScroll.CreateNewLevels(_selectedEpisode + 1, _levelsCount);
		}

		_titleLabelEpisode.text = LanguageManager.Instance.GetTextValue("levels_episodeName_" + LevelsStorage.Instance.StorageEpisodeId[_selectedEpisode]);
	}

	public void UpdateShopButton()
	{
		_shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
	}

	public void OnDeveloperButtonClick()
	{
		_developerPanel._selectedEpisode = _selectedEpisode;
		_developerPanel.gameObject.SetActive(true);
	}
}
