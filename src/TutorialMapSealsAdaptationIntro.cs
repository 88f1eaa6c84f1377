/*
 * Step 1 takes a temporary lock rather than the full lock and blocker, the blocker is disabled
 * after step 3's animation, and a seals-button click advances one step.
 */
using UnityEngine;

public class TutorialMapSealsAdaptationIntro : TutorialBase
{
    [SerializeField]
    private GameObject CircleIndicator;

    [SerializeField]
    private GameObject PartialBlocker;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            EnableTemporaryLock();
        }
    }

    protected override void OnAfterStepAnimation()
    {
        if (CurrentTutorialStep == 3)
        {
            DisableBlocker();
        }
    }

    public void SealsButtonClicked()
    {
        NextStep();
    }
}
