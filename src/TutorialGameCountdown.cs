/*
 * Highlights the countdown chips that the game manager picks during step 1 and turns the highlight
 * off at step 2, on top of the single-cloud lock and blocker steps.
 */
using System.Collections.Generic;
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameCountdown : TutorialGameSingleCloudBase
{
    private List<ChipBehavior> countdownChips = new List<ChipBehavior>();

	protected override void OnBeforeStepAnimation()
    {
		base.OnBeforeStepAnimation();
		
        if (CurrentTutorialStep == 1)
        {
            StartCoundownChipsGlow();
        }
        else if (CurrentTutorialStep == 2)
        {
            StopCoundownChipsGlow();
        }
    }

    private void StartCoundownChipsGlow()
    {
        // Replaces the list, so step 2 switches off exactly the chips lit here.
        countdownChips = GameManager.Instance.FindCountdownChipsForTutorial();
        
        foreach (var item in countdownChips)
        {
            item.SetEffectState(true);
        }
    }

    private void StopCoundownChipsGlow()
    {
        foreach (var item in countdownChips)
        {
            item.SetEffectState(false);
        }

        // Emptied so that a later stop has nothing left to switch off.
        countdownChips.Clear();
    }
}
