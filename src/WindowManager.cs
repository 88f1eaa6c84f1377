/*
 * Routes the device back key to whichever window or panel is registered as current, and loads
 * scenes through a screen fade. Screens call SetCurrentWindow to register themselves, and
 * listeners on the matching close events decide what closing does. On Escape, Update reads the
 * current window and fires one event. A half-second lock then keeps a held key from firing again
 * on every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class WindowManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the last WindowManager to wake is the one other code reaches.
    /// </summary>
    public static WindowManager Instance = null;
	
	/// <summary>
	/// Listeners can be attached in the inspector or from code; Update chooses which event to raise
	/// from the current window.
	/// </summary>
	public UnityEvent OnSettingsWindowClose = new UnityEvent();
	public UnityEvent OnAboutWindowClose = new UnityEvent();
	public UnityEvent OnLevelWindowClose = new UnityEvent();
	public UnityEvent OnGameWindowClose = new UnityEvent();
	public UnityEvent OnLosePanelClose = new UnityEvent();
	public UnityEvent OnWinPanelClose = new UnityEvent();
	public UnityEvent OnPauseWindowClose = new UnityEvent();
	public UnityEvent OnMapOpenedPanelClose = new UnityEvent();
	public UnityEvent OnPieceInfoPanelClose = new UnityEvent();
	public UnityEvent OnBonusLevelPanelClose = new UnityEvent();
	public UnityEvent OnTotemsPanelClose = new UnityEvent();
	public UnityEvent OnBuyTotemsPanelClose = new UnityEvent();
	public UnityEvent OnLivesAwayPanelClose = new UnityEvent();
	public UnityEvent OnBuyLivesPanelClose = new UnityEvent();
    public UnityEvent OnShopWindowFromGameClose = new UnityEvent();
    public UnityEvent OnShopWindowFromLevelClose = new UnityEvent();
    public UnityEvent OnShopWindowFromMapClose = new UnityEvent();
    public UnityEvent OnMessagePopupClose = new UnityEvent();
    public UnityEvent OnMapWindowClose = new UnityEvent();
	public UnityEvent OnEndGamePanelClose = new UnityEvent();
	public UnityEvent OnBoosterBuyPopupClose = new UnityEvent();
	public UnityEvent OnRewardsPanelClose = new UnityEvent();
	public UnityEvent OnDeveloperPanelClose = new UnityEvent();
	public UnityEvent OnOfferPanelClose = new UnityEvent();
	public UnityEvent OnStarterPackPanelClose = new UnityEvent();
	public UnityEvent OnStartLevelPanelClose = new UnityEvent();

    /// <summary>
    /// Starts as NONE, which falls through to the default case, so Escape does nothing until a
    /// screen registers itself.
    /// </summary>
    private WindowName _currentWindow = WindowName.NONE;
    /// <summary>
    /// Set while a back press is being handled and cleared later by UnlockProgress, so one press
    /// cannot trigger several closes.
    /// </summary>
    private bool _inProgress = false;

	public float ScreenRatio { get; private set; }

    public void Awake()
    {
        Instance = this;
		// Width over height, measured once at wake; a 1080 by 1920 portrait screen gives 0.5625.
		ScreenRatio = (float)Screen.width / Screen.height;
    }

    public void Update()
    {
        // GetKey is true on every frame the key is held, so without the lock one press would fire
        // a close event per frame.
        if (Input.GetKey(KeyCode.Escape) && !_inProgress)
        {
            _inProgress = true;

            Debug.Log(_currentWindow.ToString());

            switch(_currentWindow)
            {
				case WindowName.MAIN_WINDOW:
					// Back on the main window exits the application instead of raising an event.
					Application.Quit ();
					break;
				case WindowName.SETTINGS_WINDOW:
					OnSettingsWindowClose.Invoke ();
					break;
				case WindowName.ABOUT_PANEL:
					OnAboutWindowClose.Invoke ();
					break;
				case WindowName.LEVEL_WINDOW:
					OnLevelWindowClose.Invoke ();
					break;
				case WindowName.GAME_WINDOW:
					OnGameWindowClose.Invoke ();
					break;
				case WindowName.LOSE_PANEL:
					OnLosePanelClose.Invoke ();
					break;
				case WindowName.PAUSE_WINDOW:
					OnPauseWindowClose.Invoke ();
					break;
				case WindowName.WIN_PANEL:
					OnWinPanelClose.Invoke ();
					break;
				case WindowName.MAP_OPENED_PANEL:
					OnMapOpenedPanelClose.Invoke ();
					break;
				case WindowName.PIECE_INFO_PANEL:
					OnPieceInfoPanelClose.Invoke ();
					break;
				case WindowName.BONUS_LEVEL_PANEL:
					OnBonusLevelPanelClose.Invoke ();
					break;
				case WindowName.TOTEMS_PANEL:
					OnTotemsPanelClose.Invoke ();
					break;
				case WindowName.BUY_TOTEMS_PANEL:
					OnBuyTotemsPanelClose.Invoke ();
					break;
				case WindowName.LIVES_AWAY_PANEL:
					OnLivesAwayPanelClose.Invoke ();
					break;
				case WindowName.BUY_LIVES_PANEL:
					OnBuyLivesPanelClose.Invoke ();
					break;
				case WindowName.SHOP_WINDOW_FROM_GAME:
					OnShopWindowFromGameClose.Invoke ();
					break;
				case WindowName.SHOP_WINDOW_FROM_LEVEL:
					OnShopWindowFromLevelClose.Invoke ();
					break;
				case WindowName.SHOP_WINDOW_FROM_MAP:
					OnShopWindowFromMapClose.Invoke ();
					break;
				case WindowName.MESSAGE_POPUP:
					OnMessagePopupClose.Invoke ();
					break;
				case WindowName.MAP_WINDOW:
					OnMapWindowClose.Invoke ();
					break;
				case WindowName.END_GAME_PANEL:
					OnEndGamePanelClose.Invoke ();
					break;
				case WindowName.BUY_BOOSTERS_PANEL:
					OnBoosterBuyPopupClose.Invoke ();
					break;
				case WindowName.REWARDS_PANEL:
					OnRewardsPanelClose.Invoke ();
					break;
				case WindowName.OFFER_PANEL:
					OnOfferPanelClose.Invoke ();
					break;
				case WindowName.STARTER_PACK_PANEL:
					OnStarterPackPanelClose.Invoke ();
					break;
				case WindowName.START_LEVEL_PANEL:
					OnStartLevelPanelClose.Invoke ();
					break;
                default:
                    // For NONE or any window without a case, the lock is released at once. The
                    // coroutine below still runs and clears it again later.
                    _inProgress = false;
                    break;
            }

            StartCoroutine(UnlockProgress());

        }
    }

    IEnumerator UnlockProgress()
    {
        // Half a second after the press, further back presses are accepted again.
        yield return new WaitForSeconds(0.5f);
        _inProgress = false;
    }

    public void SetCurrentWindow(WindowName name)
    {
        _currentWindow = name;
    }

    public WindowName GetCurrentWindow()
    {
        return _currentWindow;
    }

    /// <summary>
    /// FadeScreen receives the scene load as a callback, so the switch happens when the screen lock
    /// invokes it, not right away.
    /// </summary>
    public void LoadSceneWithFade(string sceneName)
    {
        ScreenLock.Instance.FadeScreen(() =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    public void LoadSceneWithFadeAdditive(string sceneName)
    {
        ScreenLock.Instance.FadeScreen(() =>
        {
            // Additive mode keeps the scenes already loaded and adds the new one alongside them.
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        });
    }
}
