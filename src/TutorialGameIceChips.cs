/*
 * Pauses the game window for step 1 of the ice-chips tutorial and unpauses it at step 2. The
 * manager starts this tutorial one second after an ice-chips group event.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameIceChips : TutorialGameSingleCloudBase
{
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        
        if (CurrentTutorialStep == 1)
        {
            GameWindow.Instance.IsPaused = true;
        }
        else if (CurrentTutorialStep == 2)
        {
            GameWindow.Instance.IsPaused = false;
        }
    }
}
