/*
 * Runs a two-step lock and blocker tutorial which, 0.3 s after finishing, clicks the first level
 * on the levels window.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsPack10Intro : TutorialLevelsBase
{
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if (CurrentTutorialStep == 1)
        {
            EnableLockAndBlocker();
        }
        else if (CurrentTutorialStep == 2)
        {
            DisableBlocker();
        }
    }

    protected override void FinishTutorial(bool register)
    {
        base.FinishTutorial(register);

        // LevelsWindow.Instance is read here, when the method group is formed, and not when the
        // delay ends.
        LeanTween.delayedCall(0.3f, LevelsWindow.Instance.PerformFirstLevelClick);
    }
}
