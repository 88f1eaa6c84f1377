/*
 * Popup for the levels tutorial. Show activates it, disables level scrolling, plays the popup
 * sound and locks the screen for 0.6 seconds. Hide marks the tutorial done in PlayerPrefs,
 * restores scrolling, reports completion and plays TutGirlOut.
 */
using UnityEngine;

public class TutorialLevelShow : MonoBehaviour {
    [SerializeField]
    private Animator animator;

    public void Show() {
        gameObject.SetActive(true);
        // Scrolling is turned off here and back on in Hide.
        LevelsWindow.Instance.ScrollOff();
        ScreenLock.Instance.Activate();
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        LeanTween.delayedCall(0.6f,
            () => {
                ScreenLock.Instance.Deactivate();
            }
        );
    }

    public void Hide() {
        PlayerPrefs.SetInt("TutorialType" + TutorialType.Levels, 1);
        LevelsWindow.Instance.ScrollOn();
        Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Levels");
        animator.Play("TutGirlOut");
        // Deactivation waits 0.3 seconds, so the object stays active while TutGirlOut starts.
        LeanTween.delayedCall(0.3f, () => {            
            gameObject.SetActive(false);
        });
    }
}
