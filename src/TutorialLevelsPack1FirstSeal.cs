/*
 * Runs four steps over the level list. First comes a temporary lock, then a partial blocker with
 * scrolling frozen, then a circle indicator. At step 4 all of it is undone. SealSceneUnloaded is
 * the hook that advances the tutorial from outside.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsPack1FirstSeal : TutorialLevelsBase
{
    [SerializeField] GameObject partialBlocker;
    [SerializeField] GameObject circleIndicator;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if (CurrentTutorialStep == 1)
        {
            EnableTemporaryLock();
        }
        else if (CurrentTutorialStep == 2)
        {
            partialBlocker.SetActive(true);
            LevelsWindow.Instance.DisableScroll();
        }
        else if (CurrentTutorialStep == 3)
        { 
            circleIndicator.SetActive(true);
        }
        else if (CurrentTutorialStep == 4)
        {
            // Undoes the changes made in steps 2 and 3 in one place.
            LevelsWindow.Instance.EnableScroll();
            partialBlocker.SetActive(false);
            circleIndicator.SetActive(false);
        }

    }
    
    public void SealSceneUnloaded()
    {
        NextStep();
    }
}
