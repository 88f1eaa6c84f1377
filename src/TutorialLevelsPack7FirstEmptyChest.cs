/*
 * Blocks the levels screen with the lock and blocker on step 1 and removes the blocker on step 2.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsPack7FirstEmptyChest : TutorialLevelsBase
{
	protected override void OnBeforeStepAnimation()
	{
		base.OnBeforeStepAnimation();
		
		if(CurrentTutorialStep == 1)
		{
			EnableLockAndBlocker();
		}
		else if(CurrentTutorialStep == 2)
		{
			DisableBlocker();
		}
	}
}
