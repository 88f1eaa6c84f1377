/*
 * Drives the main menu screen. On Awake it adjusts the layout for the screen ratio and shows the
 * social and developer buttons according to build settings. It also handles the play, settings,
 * about and social buttons. A hidden three-letter tap sequence toggles developer mode, the
 * developer button and the frame-rate counter together.
 */
using UnityEngine;
using BraviNor;
using static BraviNor.PlatformUtils;
using SmartLocalization;


public class MainMenu : Singleton<MainMenu> {
	[SerializeField]
	private RectTransform _background;
	[SerializeField]
	private RectTransform _loogoGems;
	[SerializeField]
	private GameObject _developerPanel;
	[SerializeField]
	private SettingsPopup _settingsPopup;
	[SerializeField]
	private AboutPopup _aboutPopup;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public PopUp _messagePopup;
    public GameObject developerButton;


	private int secretStage = 0;

	public void Awake(){
		// Tall screens (ratio above 1.7) move the logo to 92% of its vertical offset. Screens with
		// a ratio below 1.5 get a background stretched 10% wider.
		if (WindowManager.Instance.ScreenRatio > 1.7f) {
			_loogoGems.anchoredPosition = new Vector2(_loogoGems.anchoredPosition.x, _loogoGems.anchoredPosition.y * 0.92f);
		}
		else if (WindowManager.Instance.ScreenRatio < 1.5f) {
			_background.localScale = new Vector2 (1.1f, 1.0f);
		}

        facebookButton.SetActive(BuildConfigurator.Instance.Social.ShowSocialBlock);
        twitterButton.SetActive(BuildConfigurator.Instance.Social.ShowSocialBlock);
        developerButton.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
    }

    private void Start () {
		FrameRateCounter.inst.SetTimePassed();
		WindowManager.Instance.SetCurrentWindow(WindowName.MAIN_WINDOW);
		ScreenLock.Instance.BrightenScreen ();
	}

    public void MessageBoxShow(string title, string alert)
    {
        _messagePopup.PopupInfo(alert, title);
    }

	public void OnDestroy () {
		// This cancels every active LeanTween tween, not only the menu's own.
		LeanTween.cancelAll();
	}

	public void OnSettingsButtonClick () {
		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        _settingsPopup.Show();
	}

	public void OpenAbout () {
		_aboutPopup.Show ();
	}

	public void OnPlayClick () {
		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
		// MapActivated is set to 1 the first time a map piece is opened in the levels screen. From
		// then on, Play goes to the Map scene instead of Levels.
		WindowManager.Instance.LoadSceneWithFade (PlayerPrefs.GetInt ("MapActivated", 0) == 1 ? "Map" : "Levels");
	}

	public void OnTweeterButtonClick(){
		Singleton<AudioController>.Instance.PlaySound (SoundType.ButtonClick);
        // The native app link is used when the app is installed, otherwise the web page link.
        // SyncController is flagged before the app hands off to the URL.
        string path = Common.IsAppInstalled(AppIds.Twitter) ? BuildConfigurator.Instance.Social.TwitterAppLink : BuildConfigurator.Instance.Social.TwitterPageLink;
            Singleton<SyncController>.Instance.BlockNextFullUpdate = true;
            Application.OpenURL(path);
	}

	public void OnFacebookButtonClick(){
		Singleton<AudioController>.Instance.PlaySound (SoundType.ButtonClick);
        string path = Common.IsAppInstalled(AppIds.Facebook) ? BuildConfigurator.Instance.Social.FacebookAppLink : BuildConfigurator.Instance.Social.FacebookPageLink;
            Singleton<SyncController>.Instance.BlockNextFullUpdate = true;
            Application.OpenURL(path);
    }

    public void OnDeveloperPanelButtonClick () {
		_developerPanel.gameObject.SetActive (true);
	}

    /// <summary>
    /// The letters must be tapped in order 1, 2, 3. For example, taps 1, 2, 3 advance the stage
    /// 1→2→3 and toggle developer mode. Taps 1, 3 reset it to 0. Any wrong tap resets to 0, even a
    /// tap on letter 1, so the sequence must then start again from letter 1. Only developer-control
    /// builds react.
    /// </summary>
    public void OnSecretLetterClick(int number) {
        if (!Singleton<BuildTypeSettings>.Instance.developerBuildControl)
        {
            return;
        }
        if (secretStage == (number - 1))
        {
            secretStage = number;
        }
        else
        {
            secretStage = 0;
        }
        if (secretStage == 3)
        {
            Singleton<BuildTypeSettings>.Instance.developerBuild = !Singleton<BuildTypeSettings>.Instance.developerBuild;
            // The button flips its own visibility rather than copying the new flag, so both stay
            // in sync only if they matched beforehand.
            developerButton.SetActive(!developerButton.activeSelf);
            FrameRateCounter.inst.SetEnabled(Singleton<BuildTypeSettings>.Instance.developerBuild);
            secretStage = 0;
        }
    }
}
