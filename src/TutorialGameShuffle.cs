/*
 * Single-step shuffle tutorial: on enable it shows a tap hint and activates the shuffle booster.
 * Clicking a booster plays clip 1 and hides the hint. Using shuffle plays the next clip and sets
 * tutorStep to 1.
 */
using UnityEngine;

public class TutorialGameShuffle : TutorialCoreGame 
{
	[SerializeField]
	private GameObject tapShuffle;

	void OnEnable()
	{
		tutorStep = 0;
		animStep = 1;
		ClearTaps();
		StepShuffle();
		BoostersController.Instance.OnUserClick += OnBoosterClick;
		BoostersController.Instance.OnShuffleUsed += NextStep;

		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		Singleton<ScreenLock>.Instance.Deactivate();
	}

	void OnDisable() 
	{
		if (BoostersController.Instance != null)
		{
			BoostersController.Instance.OnUserClick -= OnBoosterClick;
			BoostersController.Instance.OnShuffleUsed -= NextStep;	
		}
	}

	private void OnBoosterClick()
	{
		base.ClearAll();
		ClearTaps();
	}

	protected override void ClearAll()
	{
		// Before shuffle is used, RemoveAll does nothing here, so the tutorial cannot finish
		// early.
		if (tutorStep >= 1)
		{
			base.ClearAll();
			FinishTutorial();
		}
	}

	public void ClearTaps()
	{
		tapShuffle.SetActive(false);
	}

	protected override void NextStep()
	{
		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		PlayAnim();
		tutorStep++;
	}

	private void StepShuffle()
	{
		tapShuffle.SetActive(true);

		BoostersController.Instance.ActivateBooster(BoosterType.Shuffle);
		BoostersController.Instance.SetBoosterTutorial(BoosterType.Shuffle);
	}
}
