/*
 * Tutorial for lives. Show activates it and locks the screen for its first 0.6 seconds. The first
 * back click moves currentState from 0 to 1, reveals the tap hint and the fake button, and plays
 * TutLives1; later clicks do nothing. Hide runs that same step if it has not yet happened, then
 * hides the tap hint and deactivates after 0.3 seconds.
 */
using UnityEngine;

public class TutorialLives : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject tap;
    [SerializeField]
    private GameObject fakeButton;

    private int currentState = 0;

    public void Show() {       
        gameObject.SetActive(true);
        ScreenLock.Instance.Activate();
        LeanTween.delayedCall(0.6f,
            () => {
                ScreenLock.Instance.Deactivate();
            }
        );
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
    }

    public void OnBackClick() {
        if (currentState == 0) {
            PlayAnimation();
        }
    }

    private void PlayAnimation() {
        if (currentState > 1) {
            return;
        }

        if (currentState == 0) {
            tap.SetActive(true);
            fakeButton.SetActive(true);
        }

        currentState++;
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        animator.Play("TutLives" + currentState);
    }

    public void Hide() {
        OnBackClick();
        tap.SetActive(false);
        LeanTween.delayedCall(0.3f, () => {
            gameObject.SetActive(false);
        });        
    }
}
