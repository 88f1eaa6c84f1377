/*
 * Glows the gold chip chosen by the game manager during step 1 and clears that glow at step 2.
 * When no gold chip is found, both steps skip the highlight and only the single-cloud lock steps
 * run.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameGoldChips : TutorialGameSingleCloudBase
{
	private ChipBehavior goldChip;

	protected override void OnBeforeStepAnimation()
	{
		base.OnBeforeStepAnimation();

		if(CurrentTutorialStep == 1)
		{
            StartGoldChipGlow();
		}
		else if (CurrentTutorialStep == 2)
		{
			StopGoldChipGlow();
		}
	}

	private void StartGoldChipGlow()
	{
		goldChip = GameManager.Instance.FindGoldChipForTutorial();
		
        if(goldChip == null) {
            return;
        }

        goldChip.SetEffectState(true);
	}

	private void StopGoldChipGlow()
	{
        if (goldChip != null)
		{
			goldChip.SetEffectState(false);
		}
	}
}
