/*
 * Tutorial for the tray blocker. Showing it swaps the tray blocker for its effect object and
 * registers an end handler. When the effect animation ends, the screen locks for 0.5 seconds; then
 * the blocker returns and the effect is hidden.
 */
using UnityEngine;

public class TutorialTrayBlocker : TutorialChipContent {
    [SerializeField]
    private GameObject trayBlocker;
    [SerializeField]
    private GameObject trayBlockerEffect;

    protected override void ShowCustom() {
        trayBlocker.SetActive(false);
        trayBlockerEffect.SetActive(true);
        trayBlockerEffect.GetComponent<AnimationCustomEnd>().SetHandler(OnAnimEnd);
    }

    private void OnAnimEnd() {
        ScreenLock.Instance.Activate();
        LeanTween.delayedCall(0.5f,
            () => {
                trayBlocker.SetActive(true);
                trayBlockerEffect.SetActive(false);
                ScreenLock.Instance.Deactivate();
            }
        );
    }
}
