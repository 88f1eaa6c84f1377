/*
 * Step 1 hides the tray blocker and plays its appearance effect. When the effect's end handler
 * fires, the screen is locked for half a second, then the real blocker replaces the effect and the
 * lock is released.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameTrayBlocker : TutorialGameSingleCloudBase
{
    public GameObject trayBlocker;
    public GameObject trayBlockerEffect;

    protected override void OnBeforeStepAnimation()
    {        
        base.OnBeforeStepAnimation();
        
        if(CurrentTutorialStep == 1)
        {
            trayBlocker.SetActive(false);
            trayBlockerEffect.SetActive(true);
            trayBlockerEffect.GetComponent<AnimationCustomEnd>().SetHandler(EnableTrayBlocker);
        }
    }
    
    private void EnableTrayBlocker()
    {
        // The lock is held across the 0.5 s delay and released in the same callback that swaps the
        // two objects.
        Singleton<ScreenLock>.Instance.Activate(true);

        LeanTween.delayedCall(0.5f, () =>
        {
            trayBlocker.SetActive(true);
            trayBlockerEffect.SetActive(false);

            Singleton<ScreenLock>.Instance.Deactivate(true);
        });
    }
}
