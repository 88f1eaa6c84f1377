/*
 * Locks input behind the blocker when step 1 begins and disables the blocker as step 2 begins.
 */
using UnityEngine;

public class TutorialQuestChainsChestUnlocked : TutorialBase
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
}
