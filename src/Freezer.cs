/*
 * Shows an ice overlay on the right for LimitedTime levels and on the left for all other levels.
 * The overlay stays for a server-configured duration, counted only while the game window is not
 * paused, then fades out and calls the caller's callback. ActivateFreeze stores the callback and
 * starts ActivateRoutine, which waits for the game to start and clears any countdown already
 * running. It then starts FreezeTimerCountdown. freezeCoroutine and freezeTimer are shared across
 * activations, so a new freeze restarts the full duration instead of adding to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Freezer : MonoBehaviour
{
    [SerializeField] private Image leftFreeze;
    [SerializeField] private GameObject leftFreezeStart;
    [SerializeField] private GameObject leftFreezeDuration;
    [SerializeField] private Image rightFreeze;
    [SerializeField] private GameObject rightFreezeStart;
    [SerializeField] private GameObject rightFreezeDuration;

    /// <summary>
    /// Overwritten on each activation, so when freezes overlap only the latest callback runs.
    /// </summary>
    private Action onEnd;
    private float freezeTimer = 0;
    private Coroutine freezeCoroutine;

    public void ActivateFreeze(LevelType type, Action onEndIn)
    {
        onEnd = onEndIn;
        StartCoroutine(ActivateRoutine(type));
    }

    private IEnumerator ActivateRoutine(LevelType type)
    {
        if (freezeCoroutine != null)
        {
            ResetState();
        }
        
        while (!GameManager.Instance.GameStarted)
        {
            yield return new WaitForEndOfFrame();
        }
        // Another activation may have started its countdown while this one waited.
        if (freezeCoroutine != null)
        {
            ResetState();
        }

        freezeCoroutine = StartCoroutine(FreezeTimerCountdown());

        Singleton<AudioController>.Instance.PlaySound(SoundType.Ice, false);

        if (type == LevelType.LimitedTime)
        {
            rightFreeze.gameObject.SetActive(true);
            rightFreezeStart.SetActive(true);
            rightFreezeDuration.SetActive(true);
            LeanTween.alpha(rightFreeze.rectTransform, 1, 0.3f);
        }
        else
        {
            leftFreeze.gameObject.SetActive(true);
            leftFreezeStart.SetActive(true);
            leftFreezeDuration.SetActive(true);
            LeanTween.alpha(leftFreeze.rectTransform, 1, 0.3f);
        }

    }

    private IEnumerator FreezeTimerCountdown()
    {
        float freezeDuration = Singleton<ServerConfig>.Instance.Config.Common.BonusCrystallTime;

        // Time is added once per frame and skipped while paused. With a configured duration of 5,
        // the freeze ends after 5 unpaused seconds.
        while (freezeTimer < freezeDuration)
        {
            if (!GameWindow.Instance.IsPaused)
                freezeTimer += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        DeactivateFreeze();
        yield return null;
    }

    private void DeactivateFreeze()
    {
        // Both overlays fade over 0.1 s, and only the right fade triggers ResetState. onEnd is
        // called straight away, without waiting for the fade.
        LeanTween.alpha(rightFreeze.rectTransform, 0, 0.1f).setOnComplete(ResetState);
        LeanTween.alpha(leftFreeze.rectTransform, 0, 0.1f);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// Clears the timer so the next countdown starts from zero. The overlay images stay active but
    /// at alpha 0, while their start and duration objects are deactivated.
    /// </summary>
    private void ResetState()
    {
        StopCoroutine(freezeCoroutine);
        freezeCoroutine = null;
        freezeTimer = 0;

        LeanTween.alpha(rightFreeze.rectTransform, 0, 0f);
        LeanTween.alpha(leftFreeze.rectTransform, 0, 0f);

        rightFreezeStart.SetActive(false);
        rightFreezeDuration.SetActive(false);
        leftFreezeStart.SetActive(false);
        leftFreezeDuration.SetActive(false);
    }
}
