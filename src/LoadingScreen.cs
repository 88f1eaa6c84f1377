/*
 * Shows a loading panel while a scene loads asynchronously, and holds activation until both a
 * minimum display time and 90% load progress are reached. StartLoadingLevel or StartLoadingMap
 * picks the scene and the current window. StartLoading fades the panel in, and LoadScene begins
 * only after that fade. HidePanel fades the panel out, and Deactivate resets it for the next use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour {

    public static LoadingScreen Instance;

    [SerializeField]
    private RectTransform Panel;
    [SerializeField]
    private Image bar;
    [SerializeField]
    private GameObject loadingText;
    [SerializeField]
    private GameObject waitText;

    /// <summary>
    /// loadingTime is the minimum display time in seconds, and estimatedTime counts up to it.
    /// </summary>
    private float loadingTime;
    private float estimatedTime;
    private float totalProgress;

    private AsyncOperation async;
    private string sceneToLoad;

    public void Awake() {
        Instance = this;
    }

    public void StartLoadingLevel() {
        loadingTime = 0.5f;
        sceneToLoad = "Game";
        loadingText.SetActive(true);
        WindowManager.Instance.SetCurrentWindow(WindowName.GAME_WINDOW);
        StartLoading();
    }

    public void StartLoadingMap()
    {
        loadingTime = 0.5f;
        sceneToLoad = "Map";
        waitText.SetActive(true);
        WindowManager.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);
        StartLoading();
    }

    private void StartLoading() {
        // Stopping the coroutines cancels an earlier load still in progress before the fields are
        // reset.
        StopAllCoroutines();
        estimatedTime = 0f;
        totalProgress = 0f;
        Panel.gameObject.SetActive(true);
        ScreenLock.Instance.FadeScreen();
        LeanTween.alpha(Panel, 1f, 0.3f).setDelay(0.3f).setOnComplete(delegate() {
            StartCoroutine(LoadScene());
        });
    }

    private IEnumerator LoadScene() {
        // LoadProgress runs up to its first yield inside this call, so async is set before the
        // loop reads it.
        StartCoroutine(LoadProgress());
        while (async.progress < 1) {
            yield return null;
            // Unity holds progress at 0.9 while activation is disallowed. Activation is therefore
            // allowed only once both the minimum time and that 0.9 are reached.
            if (estimatedTime >= loadingTime && async.progress >= 0.9f) {
                async.allowSceneActivation = true;
                bar.fillAmount = 0;
            } else {
                estimatedTime += Time.deltaTime;
                // The bar drains from full toward 1 − (average of time share and load share +
                // 0.2). Example: 0.25 of 0.5 s and progress 0.5 give totalProgress 0.5 and a
                // target fill of 0.3, eased by deltaTime × 2 each frame.
                totalProgress = (estimatedTime / loadingTime + async.progress) / 2;
                bar.fillAmount = Mathf.Lerp(bar.fillAmount, (1 - (totalProgress + 0.2f)), Time.deltaTime * 2);
            }
        }
    }

    IEnumerator LoadProgress() {
        async = SceneManager.LoadSceneAsync(sceneToLoad);
        async.allowSceneActivation = false;
        yield return async;
    }

    public void HidePanel() {
        LeanTween.alpha(Panel, 0f, 0.5f).setOnComplete(Deactivate);
    }

    void Deactivate() {
        // Fill is reset to full because the bar drains during loading.
        bar.fillAmount = 1f;
        Panel.gameObject.SetActive(false);
        LeanTween.alpha(Panel, 0f, 0f);
        loadingText.SetActive(false);
        waitText.SetActive(false);
    }
}
