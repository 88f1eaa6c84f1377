/*
 * Locks input behind the blocker when step 1 begins and removes the blocker before step 3
 * animates; the steps in between change nothing here.
 */
using UnityEngine;

public class TutorialMapParallelFreezePacks : TutorialBase
{
    [SerializeField]
    private GameObject PartialBlocker;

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
