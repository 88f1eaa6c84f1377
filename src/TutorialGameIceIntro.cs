/*
 * Plays the ice introduction once on each of several levels. Completion is stored per level in
 * PlayerPrefs rather than through the shared registration. The level id given at start decides
 * whether step 1 lights a single ice chip or every ice-layer chip. Call StartTutorialForLevel so
 * that currentLevelId is set before the steps and the finish read it.
 */
using System.Collections.Generic;
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameIceIntro : TutorialGameSingleCloudBase
{
	private string currentLevelId;
	private ChipBehavior iceChip;
	private List<ChipBehavior> iceLayerChips;
    
	public bool IsTutorialCompletedForLevel(string levelId)
	{
		// For example, level "epi9_lev0" reads the key "TutorialIceIntroCompleted_epi9_lev0". A
		// missing key gives 0, which means not done.
		return PlayerPrefs.GetInt($"TutorialIceIntroCompleted_{levelId}", 0) == 1;
	}
	
    public void StartTutorialForLevel(string levelId)
	{
		currentLevelId = levelId;

		StartTutorial();
	}

	private void SetTutorialCompletedForLevel()
	{
		PlayerPrefs.SetInt($"TutorialIceIntroCompleted_{currentLevelId}", 1);
	}

	protected override void FinishTutorial(bool register)
	{
		// Passes false whatever the caller asked, then marks only the current level as done.
		base.FinishTutorial(false);

		SetTutorialCompletedForLevel();
	}

	protected override void OnBeforeStepAnimation()
	{
		base.OnBeforeStepAnimation();
		
        if (CurrentTutorialStep == 1)
        {
            // Step 2 makes the same test, so currentLevelId must not change between the two steps
            // or the wrong highlight is stopped.
            if (currentLevelId == "epi8_lev0")
			{
				StartIceChipGlow();
			}
            else
				StartIceLayerChipsGlow();
		}
		else if (CurrentTutorialStep == 2)
        {
            if (currentLevelId == "epi8_lev0")
            {
                StopIceChipGlow();
			}
			else
				StopIceLayerChipsGlow();
		}
	}

    private void StartIceChipGlow()
	{
		iceChip = GameManager.Instance.FindIceChipForTutorial();

		if (iceChip == null)
			return;

		iceChip.SetEffectState(true);
	}

	private void StopIceChipGlow()
	{
		if(iceChip != null)
		{
			iceChip.SetEffectState(false);
		}
	}

	private void StartIceLayerChipsGlow()
	{
		iceLayerChips = GameManager.Instance.FindIceLayerChipsForTutorial();

		foreach (var item in iceLayerChips)
		{
			item.SetEffectState(true);
		}
	}

	private void StopIceLayerChipsGlow()
	{
		foreach (var item in iceLayerChips)
		{
			item.SetEffectState(false);
		}

		iceLayerChips.Clear();
	}
}
