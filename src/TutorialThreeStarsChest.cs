/*
 * Tutorial for the three-stars chest on the levels window. Show stores the callback to run on
 * close, clears the new-episode flag, disables scrolling and locks the screen for 0.6 seconds.
 * Back clicks step the animation while the window is touchable. Close restores scrolling and
 * records completion, then after 0.3 seconds runs the stored callback and deactivates.
 */
using System;
using UnityEngine;

public class TutorialThreeStarsChest : MonoBehaviour {
    [SerializeField]
    private Animator animator;

    private Action onClose;

    private int currentState = 0;

    public void Show(Action afterTutorial) {
        onClose = afterTutorial;
        GameStateManager.Instance.openingNewEpisode = false;
        gameObject.SetActive(true);
        LevelsWindow.Instance.ScrollOff();
        ScreenLock.Instance.Activate();
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        LeanTween.delayedCall(0.6f,
            () => {
                ScreenLock.Instance.Deactivate();
            }
        );
    }

    public void OnBackClick() {
        if (!LevelsWindow.Instance.touchable) {
            return;
        }

        PlayAnimation();
    }

    private void PlayAnimation() {

        // Trace: the first step goes 0→1 and plays TutorialThreeStarsChest1. The second step
        // closes, then goes 1→2 and plays TutorialThreeStarsChest2. From state 2, nothing happens.
        if (currentState == 1) {
            Close();
        }

        if (currentState > 1) {
            return;
        }

        currentState++;
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        animator.Play("TutorialThreeStarsChest" + currentState);
    }

    public void Hide() {
        // In state 1 the animation step already closes the tutorial.
        PlayAnimation();
        if (currentState != 2) Close();
    }

    private void Close() {
        LevelsWindow.Instance.ScrollOn();
        PlayerPrefs.SetInt("TutorialType" + TutorialType.StarsChest, 1);
        Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("ThreeStarsChest");
        LeanTween.delayedCall(0.3f, () => {
            // onClose is null when Show was given a null callback.
            if(onClose != null) {
                onClose();
            }
            gameObject.SetActive(false);
        });
    }
}
