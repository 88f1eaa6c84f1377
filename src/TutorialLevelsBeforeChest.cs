/*
 * Scrolls the level list forward 4 elements, shows a locked and blocked step, then unblocks and
 * scrolls back 3, for a net move of 4 − 3 = 1 element. Both scrolls get NextStep as their
 * callback, so the scrolling itself moves the tutorial on.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsBeforeChest : TutorialLevelsBase
{ 
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if(CurrentTutorialStep == 1)
        {
            LevelsWindow.Instance.ScrollElements(4, 1.2f, NextStep);
        }
        else if (CurrentTutorialStep == 2)
        {
            EnableLockAndBlocker();
        }
        else if (CurrentTutorialStep == 3)
        {
            DisableBlocker();
            LevelsWindow.Instance.ScrollElements(-3, 1.2f, NextStep);
        }
    }
}
