/*
 * Drives the no-lives tutorial by switching a blocker button, a fake refill button and a circle
 * indicator at each step, before that step's animation plays.
 */
using UnityEngine;

public class TutorialCommonNoLives : TutorialBase {
	
	public UnityEngine.UI.Button blockerButton;
	public GameObject fakeRefillButton;
	public GameObject circleIndicator;

	protected override void OnBeforeStepAnimation()
	{
		base.OnBeforeStepAnimation();

		// Step 2 shows the fake button and disables the blocker; step 3 hides them again and
		// releases the blocker.
		if (CurrentTutorialStep == 1)
		{
			EnableLockAndBlocker();
			fakeRefillButton.SetActive(false);
			circleIndicator.SetActive(false);
			blockerButton.enabled = true;
		}
		else if (CurrentTutorialStep == 2)
		{
			fakeRefillButton.SetActive(true);
			circleIndicator.SetActive(true);
			blockerButton.enabled = false;
		}
		else if (CurrentTutorialStep == 3)
		{
			fakeRefillButton.SetActive(false);
			circleIndicator.SetActive(false);
			blockerButton.enabled = true;
			
			DisableBlocker();
		}
	}
}
