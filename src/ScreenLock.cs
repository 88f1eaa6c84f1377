/*
 * Keeps one instance across scene loads that blocks input with a blocker object and fades a
 * full-screen image. A lock set by Activate(true) makes ordinary Deactivate calls do nothing until
 * Deactivate(true) clears it. Fading and brightening both go through FadeInOutScreen, which blocks
 * input while the tween runs and calls onEnd afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenLock : MonoBehaviour
{
    [SerializeField]
    GameObject blockerImage;

    [SerializeField]
    RectTransform fadeImage;

    public static ScreenLock Instance;

    /// <summary>
    /// Set by Activate(true) and cleared only by Deactivate(true); while set, Deactivate(false)
    /// keeps the blocker shown.
    /// </summary>
    bool specialLock = false;

    void Awake()
    {
        DontDestroyOnLoad(this);
        Instance = this;
    }

    public void Activate(bool special = false)
    {
        if(special)
            specialLock = true;

        blockerImage.SetActive(true);
    }

    public void Deactivate(bool special = false)
    {
        if (special)
            specialLock = false;
        else if (specialLock)
            return;

        blockerImage.SetActive(false);
    }

    public void Deactivate()
    {
        Deactivate(false);
    }

    public void FadeScreen(Action onEnd, float time)
    {
        FadeInOutScreen(onEnd, 1, time);
    }

    public void FadeScreen(Action onEnd)
    {
        FadeScreen(onEnd, .5f);
    }

    public void FadeScreen()
    {
        FadeScreen(null);
    }

    public void BrightenScreen(Action onEnd, float time)
    {
        FadeInOutScreen(onEnd, 0, time);
    }

    public void BrightenScreen(Action onEnd)
    {
        FadeInOutScreen(onEnd, 0, .5f);
    }

    public void BrightenScreen()
    {
        FadeInOutScreen(null, 0, .5f);
    }

    void FadeInOutScreen(Action onEnd, float a, float time)
    {
        fadeImage.gameObject.SetActive(true);
        Activate();

        // A target alpha of 1 covers the screen and 0 clears it. The image is hidden only after
        // clearing, so a covered screen stays covered until a later brighten.
        LeanTween.alpha(fadeImage, a, time).setRecursive(false).setOnComplete(() => {
            // Uses the non-special Deactivate, so a special lock taken during the tween keeps
            // input blocked afterwards.
            Deactivate();

            if (a == 0) // did we brighten the screen?
                fadeImage.gameObject.SetActive(false);

            if (onEnd != null)
                onEnd();
        });
    }
}
