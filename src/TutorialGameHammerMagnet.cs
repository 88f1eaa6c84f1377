/*
 * Runs the hammer and magnet tutorial as a step counter that advances on chip moves and
 * booster-used events. The steps are: highlight linked chips, prompt the hammer, prompt the
 * magnet, then enable a blocker button. Each advance plays a popup sound and a clip. Clicks on
 * chips or boosters close the current clip, and once four steps have run, the next clear finishes
 * the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGameHammerMagnet : TutorialCoreGame 
{
	[SerializeField]
	private GameObject tilesBlocker;
	[SerializeField]
	private GameObject tapHammer;
	[SerializeField]
	private GameObject tapMagnet;

	void OnEnable()
	{
		tutorStep = 0;
		animStep = 0;
		GameManager.Instance.OnChipClick += ClearChips;
		GameManager.Instance.OnChipEndMove += NextStep;
		BoostersController.Instance.OnUserClick += OnBoosterClick;
		BoostersController.Instance.OnHammerUsedTutorial += NextStep;
		BoostersController.Instance.OnMagnetUsedTutorial += NextStep;
		LeanTween.delayedCall(0.2f, NextStep);
	}

	void OnDisable() 
	{	
		if (GameManager.Instance != null)
		{
			GameManager.Instance.OnChipClick -= ClearChips;
			GameManager.Instance.OnChipEndMove -= NextStep;
		}
		if (BoostersController.Instance != null)
		{
			BoostersController.Instance.OnUserClick -= OnBoosterClick;
			BoostersController.Instance.OnHammerUsedTutorial -= NextStep;
			BoostersController.Instance.OnMagnetUsedTutorial -= NextStep;
		}
	}

	private void OnBoosterClick()
	{
		// Ignored until the hammer step has run, that is, while tutorStep is 0 or 1.
		if (tutorStep <= 1)
			return;
		base.ClearAll();
		ClearTaps();
		tilesBlocker.SetActive(false);
	}

	protected override void ClearAll()
	{
		base.ClearAll();
		
		// Four steps have run, so this clear completes the tutorial.
		if (tutorStep >= 4)
			FinishTutorial();
	}

	public void ClearTaps()
	{
		tapHammer.SetActive(false);
		tapMagnet.SetActive(false);
	}

	private void NextStep(ChipBehavior chp)
	{
		NextStep();
	}
	
	protected override void NextStep()
	{
		// Counts past 3 match no case, but they still play the sound and a clip.
		switch (tutorStep) 
		{
			case 0:
				StepLink();
				break;
			case 1:
				StepHammer();
				break;
			case 2:
				StepMagnet();
				break;
			case 3:
				StepAfter();
				break;

		}
		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		PlayAnim();
		tutorStep++;
	}

	private void StepLink()
	{
		SelectChips(true);
	}

	private void SelectChips(bool state)
	{
		foreach (KeyValuePair<int, ChipBehavior> pair in GameManager.Instance.GetChips) 
		{
			pair.Value.SetEffectState(false);
			if (state)
			{
				pair.Value.SetDarkColor(true);
				// Only linked chips on layer 3 or above stay lit and get the effect; every other
				// chip is darkened.
				if (pair.Value.Chip.Linked > ChipLinked.NONE && pair.Value.LayerIndex >= 3)
				{		
					pair.Value.SetDarkColor(false);	
					pair.Value.SetEffectState(true);				
				}
			}
		}
	}	

	private void ClearChips(ChipBehavior chp)
	{
		ClearAll();

		// Removes the link highlight only before the hammer step.
		if (tutorStep <= 1)
			SelectChips(false);
	}

	private void StepHammer()
	{
		tapHammer.SetActive(true);
		tilesBlocker.SetActive(true);

		BoostersController.Instance.ActivateBooster(BoosterType.Hammer);
		BoostersController.Instance.SetBoosterTutorial(BoosterType.Hammer);
	}

	private void StepMagnet()
	{
		tapMagnet.SetActive(true);
		tilesBlocker.SetActive(true);

		BoostersController.Instance.ActivateBooster(BoosterType.Magnet);
		BoostersController.Instance.SetBoosterTutorial(BoosterType.Magnet);
	}

	private void StepAfter()
	{
		tilesBlocker.SetActive(true);
		tilesBlocker.GetComponent<UnityEngine.UI.Button>().enabled = true;
	}
}
