/*
 * Starts the seals tutorials: the seals-opened event starts the first intro and the
 * notebook-opened event starts the second, each only until it is completed. GetActiveTutorial
 * checks the first intro before the second, and Instance is set in Awake.
 */
using UnityEngine;

public class TutorialManagerSeals : TutorialManagerBase<TutorialBase>
{
    public static TutorialManagerSeals Instance { get; set; }

    [SerializeField]
    private TutorialSealsIntro tutorialSealsIntro;

    [SerializeField]
    private TutorialSealsIntro2 tutorialSealsIntro2;

    private void Awake()
    {
        Instance = this;
    }

    public override bool IsAnyTutorialActive()
    {
        return GetActiveTutorial() != null;
    }

    /// <summary>
    /// Returns null when neither intro is active.
    /// </summary>
    public override TutorialBase GetActiveTutorial()
    {
        if (tutorialSealsIntro.IsTutorialActive)
        {
            return tutorialSealsIntro;
        }

        if (tutorialSealsIntro2.IsTutorialActive)
        {
            return tutorialSealsIntro2;
        }

        return null;
    }

    /// <summary>
    /// Event kinds other than SealsOpened and NotebookOpened reach the default case and do nothing.
    /// </summary>
    public void NotifyEvent(TutorialManagerSealsEvents mapEvent, params object[] args)
    {
        switch (mapEvent)
        {
            case TutorialManagerSealsEvents.SealsOpened:
                HandleSealsOpened();
                break;
            case TutorialManagerSealsEvents.NotebookOpened:
                HandleNotebookOpened();
                break;
            default:
                break;
        }
    }

    private void HandleSealsOpened()
    {
        if (!tutorialSealsIntro.IsTutorialCompleted())
        {
            tutorialSealsIntro.StartTutorial();
        }
    }

    private void HandleNotebookOpened()
    {
        if (!tutorialSealsIntro2.IsTutorialCompleted())
        {
            tutorialSealsIntro2.StartTutorial();
        }
    }
}
