/*
 * Two-step reverse tutorial driven by UserClick. The first step shows a pulsing tray glow, and the
 * second shows a pulsing glow on the reverse booster and activates it. A third click clears
 * everything and finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGameReverse : TutorialCoreGame 
{
	public GameObject TrayGlowParent;
	public Image TrayGlow;
	
	public GameObject ReverseGlowParent;
	public Image ReverseGlow;

	private Color Transparent = new Color(1,1,1,0);

	void OnEnable()
	{
		tutorStep = 0;
		// Starting at 1 means the first clip, played right away, does not lock the screen, while
		// the second click's clip (step 2) does.
		animStep = 1;
    	NextStep();

		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		Singleton<ScreenLock>.Instance.Deactivate();
	}

	public void UserClick()
	{
		NextStep();
	}

	/// <summary>
	/// Also runs on any RemoveAll, so the tutorial finishes whatever step it is on.
	/// </summary>
	protected override void ClearAll()
	{
		base.ClearAll();

		ReverseGlowParent.SetActive(false);		
		LeanTween.cancel(ReverseGlow.gameObject);
		FinishTutorial();
	}

	protected override void NextStep()
	{
		if (tutorStep > 1)
		{
			ClearAll();
			return;
		}
		switch (tutorStep) 
		{
			case 0:
				StartTrayGlow();
				break;
			case 1:
				StepReverse();
				break;							
		}
		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		PlayAnim();
		tutorStep++;
	}

	private void StartTrayGlow()
	{
		TrayGlowParent.SetActive(true);
		TrayGlow.color = Transparent;
		LeanTween.alpha(TrayGlow.rectTransform, 0.8f, 0.25f).setLoopPingPong();
	}

	private void StepReverse()
	{
		TrayGlowParent.SetActive(false);
		LeanTween.cancel(TrayGlow.gameObject);
		ReverseGlowParent.SetActive(true);
		ReverseGlow.color = Transparent;
		LeanTween.alpha(ReverseGlow.rectTransform, 0.8f, 0.25f).setLoopPingPong();
		BoostersController.Instance.ActivateBooster(BoosterType.Reverse);
	}

}
