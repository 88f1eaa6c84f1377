/*
 * Runs the chains tutorial from game events rather than all at once. Starting it only arms a
 * one-shot handler for the first chip that ends a move, and that chip is highlighted under a lock
 * in step 1. Step 2 lifts the blocker and waits for a group removal before the tutorial goes on.
 * InterruptTutorial undoes every subscription, UI change and step so the tutorial can be dropped
 * at any point.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameChains : TutorialGameBase
{
	ChipBehavior chainsChip;

	public override void StartTutorial()
	{
		// Does not call base.StartTutorial, so the active flag, visibility and both UI switches
		// are set here directly.
		IsTutorialActive = true;
		this.gameObject.SetActive(true);

		GameWindow.Instance.BoostersPanelEnabled = false;
		GameWindow.Instance.PauseButtonEnabled = false;
		GameManager.Instance.OnChipEndMove += FirstStep;

	}

	public void InterruptTutorial()
	{
		// Removing a handler that was never added does nothing in C#, so this is valid at any
		// step.
		GameManager.Instance.OnChipEndMove -= FirstStep;
		GameManager.Instance.OnRemoveGroup -= NextStep;
		GameWindow.Instance.PauseButtonEnabled = true;
		GameWindow.Instance.BoostersPanelEnabled = true;

		IsTutorialActive = false;

		CurrentTutorialStep = 0;

		DisableBlocker();

		this.gameObject.SetActive(false);
	}

	protected override void FinishTutorial(bool register)
	{
		base.FinishTutorial(register);

		GameWindow.Instance.BoostersPanelEnabled = true;
	}

	private void FirstStep(ChipBehavior cb)
	{
		// Unsubscribes first so later chip moves cannot re-enter the tutorial.
		GameManager.Instance.OnChipEndMove -= FirstStep;

		chainsChip = cb;
		NextStep();
	}

	protected override void OnBeforeStepAnimation()
	{
		if(CurrentTutorialStep == 1)
		{
			if(chainsChip != null)
				chainsChip.SetEffectState(true);
			
			EnableLockAndBlocker();
		}
		else if(CurrentTutorialStep == 2)
		{
			if(chainsChip != null)
				chainsChip.SetEffectState(false);
			chainsChip = null;

			DisableBlocker();
			// The next group removal calls NextStep, and step 3 unsubscribes it again.
			GameManager.Instance.OnRemoveGroup += NextStep;
		}
		else if(CurrentTutorialStep == 3)
		{
			GameManager.Instance.OnRemoveGroup -= NextStep;
			EnableLockAndBlocker();
		}
		else if(CurrentTutorialStep == 4)
		{
			DisableBlocker();
		}
	}
}
