/*
 * Makes the timer glow pulse during step 1 of the bonus-level tutorial and removes it at step 2,
 * on top of the single-cloud lock and blocker steps. Step 1 shows the glow and starts an endless
 * ping-pong fade. Step 2 hides the glow and cancels that fade by its stored tween id.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameBonusLevel : TutorialGameSingleCloudBase
{
    public GameObject TimerGlowParent;
    public Image TimerGlow;
    /// <summary>
    /// LeanTween id of the running pulse, and -1 until step 1 starts one.
    /// </summary>
    private int glowTweenId = -1;
    
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            StartTimerGlow();
        }
        else if (CurrentTutorialStep == 2)
        {
            StopTimerGlow();
        }
    }

    private void StartTimerGlow()
    {
        TimerGlowParent.SetActive(true);

        // Alpha starts at 0, so the pulse fades in from invisible to 0.8 over 0.25 s and then
        // back.
        TimerGlow.color = new Color(1, 1, 1, 0);
        glowTweenId = LeanTween.alpha(TimerGlow.rectTransform, 0.8f, 0.25f).setLoopPingPong().uniqueId;
    }

    private void StopTimerGlow()
    {
        TimerGlowParent.SetActive(false);

        LeanTween.cancel(glowTweenId);
    }
}
