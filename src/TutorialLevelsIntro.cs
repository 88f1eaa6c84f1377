/*
 * Step 1 freezes scrolling on the level list and applies a temporary lock. The tutorial then waits
 * for LevelCrystalClicked to move it on.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsIntro : TutorialLevelsBase
{
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if (CurrentTutorialStep == 1)
        {
            LevelsWindow.Instance.DisableScroll();
            EnableTemporaryLock();
        }
    }
    
    public void LevelCrystalClicked()
    {
        NextStep();
    }
}
