/*
 * Locks at step 1 and drops the blocker at step 2; finishing runs the base finish, then sets
 * GameStateManager.NewSealUnlockedInBonus to 2 and opens the map window through Totems.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTotemsSealWon : TutorialBase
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

        GameStateManager.Instance.NewSealUnlockedInBonus = 2;
        Totems.Instance.OpenMapWindow();
    }
}
