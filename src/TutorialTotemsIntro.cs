/*
 * Locks input behind the blocker as step 1 begins and disables the blocker once step 3 begins.
 */
using UnityEngine;

public class TutorialTotemsIntro : TutorialBase
{
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            EnableLockAndBlocker();
        }
        else if (CurrentTutorialStep == 3)
        {
            DisableBlocker();
        }
    }
}
