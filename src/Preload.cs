/*
 * Sets global runtime options once and, on each focus change, decides which scene to show. Losing
 * focus stores the current UTC time. Gaining focus either opens the editor test level or, outside
 * the main window, routes by the notification that launched the app. Without a notification it
 * falls back to Main on the first focus and to the map after a long absence. The gameStarted flag
 * separates the launch-time focus from later returns.
 */
using UnityEngine;
using System;
using SmartLocalization;
using BraviNor;
using Bravinor;

public class Preload : MonoBehaviour {

    private bool gameStarted;

	// Use this for initialization
	void Awake () {
        // Keeping the object across scene loads keeps its focus handler running in every scene.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // vSync is turned off so that targetFrameRate takes effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
        // Pre-allocates room for 1000 tweens.
        LeanTween.init(1000);
        LanguageManager.Instance.ChangeLanguage(PlatformUtils.Common.GetDeviceShortLocale());
        AnalyticsController.Instance.Init();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // The leave time is stored in UTC, matching the UtcNow comparison in UserLeftLongTimeAgo.
        if (!hasFocus)
            PlayerPrefsUtils.SetDateTime("TimeUserLeftGame", DateTime.UtcNow);
        else
        {
            if (PlayerPrefs.GetInt("EditorMode",0) == 1)
            {
                PlayEditorLevel();
            }
            else if (WindowManager.Instance.GetCurrentWindow() != WindowName.MAIN_WINDOW)
            {
                // Routing is skipped while the main window is current.
                WindowName state = NotificationController.Instance.SceneToOpen();
                if (state == WindowName.EMPTY)
                {
                    OpenIfEmptyNotif();
                }
                else if (state == WindowName.LEVEL_WINDOW)
                {
                    OpenLevels();
                }
                else if (state == WindowName.SHOP_WINDOW_FROM_MAP)
                {
                    OpenShop();
                }
                else if (state == WindowName.MAP_WINDOW)
                {
                    OpenMap();
                }
            }
        }
        // Set after the first handling, so only the launch-time focus takes the Main branch in
        // OpenIfEmptyNotif.
        gameStarted = true;
    }

    private void OpenIfEmptyNotif()
    {
        if (!gameStarted)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main");
            WindowManager.Instance.SetCurrentWindow(WindowName.MAIN_WINDOW);
        }
        else if (WindowManager.Instance.GetCurrentWindow() != WindowName.MAP_WINDOW && PlayerPrefs.GetInt("MapActivated", 0) == 1 && UserLeftLongTimeAgo())
        {
            // This branch runs only when the map is not current, the map has been unlocked, and
            // the absence lasted at least DelayBeforeResetToMap seconds. The stored time is
            // deleted so the reset happens once per absence.
            PlayerPrefsUtils.DeleteDateTime("TimeUserLeftGame");
            LoadingScreen.Instance.StartLoadingMap();
        }
    }

    private bool UserLeftLongTimeAgo()
    {
        // False when no leave time is stored. Example: a delay of 600 and an absence of 900 s
        // gives true.
        return PlayerPrefsUtils.HasDateTime("TimeUserLeftGame") &&
            (System.DateTime.UtcNow - PlayerPrefsUtils.GetDateTime("TimeUserLeftGame")).TotalSeconds >= Singleton<ServerConfig>.Instance.Config.Common.DelayBeforeResetToMap;
    }


    private void OpenMap()
    {
        // Each opener skips the load when its window is already current, so repeated focus events
        // do not reload the scene.
        if (WindowManager.Instance.GetCurrentWindow() != WindowName.MAP_WINDOW)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Map");
            WindowManager.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);
        }
    }

    private void OpenLevels()
    {
        if (WindowManager.Instance.GetCurrentWindow() != WindowName.LEVEL_WINDOW)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Levels");
            WindowManager.Instance.SetCurrentWindow(WindowName.LEVEL_WINDOW);
        }
    }

    private void OpenShop()
    {
        if (WindowManager.Instance.GetCurrentWindow() != WindowName.SHOP_WINDOW_FROM_MAP)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Shop");
            WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_MAP);
        }
    }

    private void PlayEditorLevel()
    {
        if (WindowManager.Instance.GetCurrentWindow() != WindowName.GAME_WINDOW)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game");
            WindowManager.Instance.SetCurrentWindow(WindowName.GAME_WINDOW);
        }
    }

}
