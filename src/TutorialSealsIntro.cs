/*
 * Locks at step 1 and drops the blocker at step 2; on finishing, the base finish runs first and
 * then the seals notebook is opened.
 */
using UnityEngine;

public class TutorialSealsIntro : TutorialBase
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

        SealsWindow.Instance.OpenNotebook();
    }
}
