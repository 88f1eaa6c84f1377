/*
 * Base for level-map tutorials: after the shared finish, it sends this tutorial's category to the
 * levels tutorial manager, when that manager exists.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialLevelsBase : TutorialBase
{
    [SerializeField] public ActionAfterLevelsTutorial ActionAtTheEnd;

    protected override void FinishTutorial(bool register)
    {
        base.FinishTutorial(register);

        if(TutorialManagerLevels.Instance != null)
        {
            TutorialManagerLevels.Instance.NotifyEvent(TutorialManagerLevelsEvents.TutorialFinished, TutorialCategory);
        }
    }
}
