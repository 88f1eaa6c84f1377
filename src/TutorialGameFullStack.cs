/*
 * Pulses a glow over the tray during step 1 of the full-stack tutorial and removes it at step 2.
 * The tween id kept from the start is what lets step 2 stop the endless ping-pong loop.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameFullStack : TutorialGameSingleCloudBase
{
    public GameObject TrayGlowParent;
    public Image TrayGlow;
    /// <summary>
    /// LeanTween id of the running pulse, and -1 until step 1 starts one.
    /// </summary>
    private int glowTweenId = -1;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            StartTrayGlow();
        }
        else if (CurrentTutorialStep == 2)
        {
            StopTrayGlow();
        }
    }

    private void StartTrayGlow()
    {
        TrayGlowParent.SetActive(true);

        // Alpha starts at 0, so the glow fades in to 0.8 over 0.25 s and then back.
        TrayGlow.color = new Color(1, 1, 1, 0);
        glowTweenId = LeanTween.alpha(TrayGlow.rectTransform, 0.8f, 0.25f).setLoopPingPong().uniqueId;
    }

    private void StopTrayGlow()
    {
        TrayGlowParent.SetActive(false);

        LeanTween.cancel(glowTweenId);
    }
}
