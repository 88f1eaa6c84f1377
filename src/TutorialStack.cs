/*
 * Tutorial shown when the tray fills. Each enable resets the steps, marks the tutorial done in
 * PlayerPrefs at once, reports completion and runs the single step. That step plays the animation
 * and the popup sound and starts a pulsing tray glow. ClearAll hides the glow and calls Hide 0.3
 * seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStack : TutorialBase {
    [SerializeField]
    private Image _trayGlow;

    protected override void ClearAll() {
        base.ClearAll();
        _trayGlow.gameObject.SetActive(false);
        LeanTween.delayedCall(0.3f, Hide);
    }

    private void OnEnable() {
        tutorStep = 0;
        animStep = 0;
        PlayerPrefs.SetInt("TutorialType" + type, 1);
        Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("TrayFilled");
        NextStep();
    }

    protected override void NextStep() {
        // Only one step runs per enable.
        if (tutorStep > 0) {
            return;
        }

        PlayAnim();
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        StartTrayGlow();
        tutorStep++;
    }

    private void StartTrayGlow() {
        // Alpha is set to 0 before the glow is activated, so the pulse starts from transparent and
        // then ping-pongs up to 0.8 every 0.25 seconds.
        LeanTween.alpha(_trayGlow.rectTransform, 0f, 0f);
        _trayGlow.gameObject.SetActive(true);
        LeanTween.alpha(_trayGlow.rectTransform, 0.8f, 0.25f).setLoopPingPong();
    }
}
