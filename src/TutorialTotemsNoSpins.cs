/*
 * Step 1 advances on a 0.5-second timer while BlockerClicked ignores clicks, step 2 takes a
 * temporary lock, step 3 switches the girl image back to its normal sprite and step 4 disables the
 * blocker.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTotemsNoSpins : TutorialBase
{
    [SerializeField]
    private Image girlImage;

    [SerializeField]
    private Sprite normalGirl;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            LeanTween.delayedCall(0.5f, NextStep);
            EnableBlocker();
        }
        else if (CurrentTutorialStep == 2)
        {
            EnableTemporaryLock();
        }
        else if (CurrentTutorialStep == 3)
        {
            girlImage.sprite = normalGirl;
        }
        else if (CurrentTutorialStep == 4)
        {
            DisableBlocker();
        }
    }

    public override void BlockerClicked()
    {
        if (CurrentTutorialStep == 1) { return; }

        base.BlockerClicked();
    }
}
