/*
 * Scene-level controller for the four in-game tutorials, which maps fixed level ids to tutorial
 * categories. Awake publishes the static Instance and hides every tutorial. StartTutorial then
 * shows the tutorial for the current level after a half-second delay, but only if its category is
 * unfinished. Tutorials subscribe to OnRemoveAll while shown, so RemoveAll only reaches the ones
 * currently showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialControllerGame : MonoBehaviour {
  	
  	public static TutorialControllerGame Instance;

	public TutorialGameHowToPlay tutorialGameHowToPlay;
	public TutorialGameReverse tutorialReverse;
	public TutorialGameHammerMagnet tutorialHammerMagnet;
	public TutorialGameShuffle tutorialShuffle;

	private bool isActive;

	public Action OnRemoveAll;
	/// <summary>
	/// Levels missing from this map never start a tutorial.
	/// </summary>
	private Dictionary<string, TutorialCategory> levelsWithTutorials;

	public TutorialControllerGame () 
	{
		levelsWithTutorials = new Dictionary<string, TutorialCategory>(){
			{"epi0_lev0", TutorialCategory.GameHowToPlay},
			{"epi0_lev1", TutorialCategory.GameReverse},
			{"epi0_lev6", TutorialCategory.GameHammerMagnet},
			{"epi0_lev11", TutorialCategory.GameShuffle}
		};
	}
	
    void Awake() 
	{
    	Instance = this;

		HideAllTutorials();
    }			

	public bool IsAnyTutorialActive()
	{
		return (GetActiveTutorial() != null);
	}

	/// <summary>
	/// Checks in a fixed order and returns the first active tutorial it finds.
	/// </summary>
	public TutorialCoreGame GetActiveTutorial()
	{
		if (tutorialGameHowToPlay.gameObject.activeSelf)
			return tutorialGameHowToPlay;
		if (tutorialReverse.gameObject.activeSelf)
			return tutorialReverse;
		if (tutorialHammerMagnet.gameObject.activeSelf)
			return tutorialHammerMagnet;
		if (tutorialShuffle.gameObject.activeSelf)
			return tutorialShuffle;

		return null;
	}

	void HideAllTutorials()
	{
		tutorialGameHowToPlay.Hide();
		tutorialReverse.Hide();
		tutorialHammerMagnet.Hide();
		tutorialShuffle.Hide();
	}

	public void StartTutorial()
	{
		// Invoke looks the method up by its name, so renaming StartInternal breaks this call.
		Invoke("StartInternal", 0.5f);
	}

	private void StartInternal()
	{
		isActive = true;
		var levelId = GameManager.Instance.LevelId;

		if (!HasUnfinishedTutorialForLevel(levelId))
			return;

		switch (levelId)
		{
			case "epi0_lev0":
				tutorialGameHowToPlay.Show();
				break;
			case "epi0_lev1":
				tutorialReverse.Show();
				break;
			case "epi0_lev6":
				tutorialHammerMagnet.Show();
				break;
			case "epi0_lev11":
				tutorialShuffle.Show();
				break;

		}

		// Reached only when the level has an unfinished tutorial.
		GameManager.Instance.SetStartFlag();
	}

	public void RemoveAll()
	{
		if (OnRemoveAll != null)
			OnRemoveAll();
	}

	public bool HasUnfinishedTutorialForLevel(string levelId)
	{
		return 
			levelsWithTutorials.ContainsKey(levelId) &&
			!TutorialBase.IsTutorialCompleted(levelsWithTutorials[levelId]);
	}

	/// <summary>
	/// Tops up the boosters a pending tutorial needs to at least 3, without lowering counts that
	/// are already higher.
	/// </summary>
	public void RestoreBoostersForTutorial(string levelId)
	{
		if (levelId == "epi0_lev6" && !TutorialBase.IsTutorialCompleted(TutorialCategory.GameHammerMagnet))
		{
			if (PlayerData.Instance.MagnetBonusCount < 3)
				PlayerData.Instance.MagnetBonusCount = 3;
			if (PlayerData.Instance.HammerBonusCount < 3)
				PlayerData.Instance.HammerBonusCount = 3;
		}
		else if (levelId == "epi0_lev11" && !TutorialBase.IsTutorialCompleted(TutorialCategory.GameShuffle))
		{
			if (PlayerData.Instance.ShuffleBonusCount < 3)
				PlayerData.Instance.ShuffleBonusCount = 3;
		}
	}
}
