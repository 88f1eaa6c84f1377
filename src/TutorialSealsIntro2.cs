/*
 * Runs the second seals tutorial, whose text and character sprite change per step. Step 1 advances
 * on its own after one second; step 2 takes a temporary lock; steps 3 and 4 pick localized text
 * depending on whether the seals-adaptation flag is set; step 5 drops the blocker.
 */
using UnityEngine;
using UnityEngine.UI;


public class TutorialSealsIntro2 : TutorialBase
{
    [SerializeField]
    private Image girlImage;

    [SerializeField]
    private Sprite normalGirl;

    [SerializeField]
    private Sprite thumbsUpGirl;

    [SerializeField]
    private Text step3Text;

    [SerializeField]
    private Text step4Text;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            // BlockerClicked ignores clicks during step 1, so leaving step 1 depends on this
            // one-second timer.
            LeanTween.delayedCall(1f, NextStep);
            EnableBlocker();
        }
        else if (CurrentTutorialStep == 2)
        {
            EnableTemporaryLock();
        }
        else if (CurrentTutorialStep == 3)
        {
            girlImage.sprite = normalGirl;

            SealsWindow.Instance.ShowSeals();

            if (GameData.Instance.ShowSealsAdaptationTutorial)
            {
                if (SealsWindow.Instance.UnlockedSealsCount == 1)
                {
                    step3Text.text = ("tutorial_Seals_Intro_3A").Localize().ArabicFix();
                }
                else
                {
                    // The format argument is 12 minus the unlocked count, e.g. 5 unlocked seals
                    // give 7; exactly 1 unlocked uses the 3A text instead.
                    step3Text.text = string.Format(("tutorial_Seals_Intro_3B").Localize(), (12 - SealsWindow.Instance.UnlockedSealsCount)).ArabicFix();
                }
            }
            else
            {
                step3Text.text = ("tutorial_Seals_Intro_3").Localize().ArabicFix();
            }
        }
        else if (CurrentTutorialStep == 4)
        {
            girlImage.sprite = thumbsUpGirl;

            if (GameData.Instance.ShowSealsAdaptationTutorial)
            {
                step4Text.text = ("tutorial_Seals_Intro_4A").Localize().ArabicFix();
            }
            else
            {
                step4Text.text = ("tutorial_Seals_Intro_4").Localize().ArabicFix();
            }
        }
        else if (CurrentTutorialStep == 5)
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
