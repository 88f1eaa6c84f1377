/*
 * Keeps the game window's pause button disabled while an in-game tutorial runs, and tells the game
 * tutorial manager the tutorial's category once it finishes.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameBase : TutorialBase
{
    public override void StartTutorial()
    {
        base.StartTutorial();

        GameWindow.Instance.PauseButtonEnabled = false;
    }

    protected override void FinishTutorial(bool register)
    {
        base.FinishTutorial(register);

        GameWindow.Instance.PauseButtonEnabled = true;

        // Skipped when no manager has set its static Instance, so a tutorial can still finish
        // without one.
        if (TutorialManagerGame.Instance != null)
        {
            TutorialManagerGame.Instance.NotifyEvent(TutorialManagerGameEvents.TutorialFinished, TutorialCategory);
        }
    }
}
