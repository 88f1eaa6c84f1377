/*
 * Tutorial for the first quest on the levels window. Show clears the new-episode flag, disables
 * scrolling, scrolls to the end and locks the screen for 0.6 seconds. The first back click scrolls
 * back to the start. After a one-second lock, a delayed step reveals the tap hint, removes the
 * center blocker and advances the animation. Hide runs the final step, restores scrolling, records
 * completion and deactivates after 0.3 seconds.
 */
using UnityEngine;

public class TutorialQuestShow : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject tap;
    [SerializeField]    
    private GameObject centerBlocker;

    private int currentState = 0;

    public void Show() {
        GameStateManager.Instance.openingNewEpisode = false;
        gameObject.SetActive(true);
        LevelsWindow.Instance.ScrollOff();
        LevelsWindow.Instance.levelScroll.ScrollToEnd(-1);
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

        // Back clicks only start the sequence; the later steps come from the delayed callback and
        // from Hide.
        if(currentState >= 1) {
            return;
        }

        PlayAnimation();
    }

    private void PlayAnimation() {
        if (currentState > 2) {
            return;
        }

        // From state 0 the counter rises to 1 at once and plays TutorialQuest1 with no sound. The
        // callback scheduled by JumpToStart later takes it to 2 and plays TutorialQuest2 with a
        // sound.
        if (currentState == 0) {
            JumpToStart();
        }

        currentState++;
        // Step 3 plays without the popup sound, and any call after it returns early.
        if (currentState < 3 && currentState != 1) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        }
        animator.Play("TutorialQuest" + currentState);
    }

    private void JumpToStart() { 
        ScreenLock.Instance.Activate();
        LevelsWindow.Instance.levelScroll.ScrollToStart(-1, false);
        LeanTween.delayedCall(1.0f,
            () => {
                ScreenLock.Instance.Deactivate();
                tap.SetActive(true);
                centerBlocker.SetActive(false);
                PlayAnimation();
            }
        );
    }

    public void Hide() {
        LevelsWindow.Instance.ScrollOn();
        PlayAnimation();
        PlayerPrefs.SetInt("TutorialType" + TutorialType.Quest, 1);
        Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("FirstQuest");
        tap.SetActive(false);
        LeanTween.delayedCall(0.3f, () => {            
            gameObject.SetActive(false);
        });
    }
}
