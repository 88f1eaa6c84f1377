/*
 * Moves the list to the next element with NextStep as the callback. It then freezes scrolling,
 * applies a temporary lock and shows a circle indicator until LevelCrystalClicked advances the
 * tutorial. Step 3 gives scrolling back.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsBeforeLimitedTime : TutorialLevelsBase
{
    [SerializeField] GameObject CircleIndicator;
    
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if (CurrentTutorialStep == 1)
        {
            LevelsWindow.Instance.MoveToNextElementAndUnlockOnly(NextStep);
        }
        else if(CurrentTutorialStep == 2)
        {
            LevelsWindow.Instance.DisableScroll();
            EnableTemporaryLock();
            CircleIndicator.SetActive(true);
        }
        else if (CurrentTutorialStep == 3)
        {
            LevelsWindow.Instance.EnableScroll();
        }
    }

    /// <summary>
    /// Public hook for the crystal click, which advances the tutorial from outside.
    /// </summary>
    public void LevelCrystalClicked()
    {
        NextStep();
    }
}
