/*
 * Single-cloud tutorial with an interrupt that resets it to step 0 and hides it without going
 * through FinishTutorial.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameDesperateSituation : TutorialGameSingleCloudBase
{
	public void InterruptTutorial()
	{
		GameWindow.Instance.PauseButtonEnabled = true;

		IsTutorialActive = false;

		CurrentTutorialStep = 0;

		DisableBlocker();

		this.gameObject.SetActive(false);
	}
}
