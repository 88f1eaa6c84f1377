/*
 * Starts the totems tutorials from three events: totems opened, no spins left and seal won. Each
 * starts its tutorial only until that tutorial is completed, and the no-spins one is also skipped
 * once GameData.TotemsWonSeal is true. GetActiveTutorial checks intro, no-spins, then seal-won and
 * returns the first active one; Instance is set in Awake.
 */
using UnityEngine;

public class TutorialManagerTotems : TutorialManagerBase<TutorialBase>
{
    public static TutorialManagerTotems Instance { get; set; }

    [SerializeField]
    private TutorialTotemsIntro tutorialTotemsIntro;

    [SerializeField]
    private TutorialTotemsNoSpins tutorialTotemsNoSpins;

    [SerializeField]
    private TutorialTotemsSealWon tutorialTotemsSealWon;

    private void Awake()
    {
        Instance = this;
    }

    public override bool IsAnyTutorialActive()
    {
        return GetActiveTutorial() != null;
    }

    public override TutorialBase GetActiveTutorial()
    {
        if (tutorialTotemsIntro.IsTutorialActive)
        {
            return tutorialTotemsIntro;
        }

        if (tutorialTotemsNoSpins.IsTutorialActive)
        {
            return tutorialTotemsNoSpins;
        }

        if (tutorialTotemsSealWon.IsTutorialActive)
        {
            return tutorialTotemsSealWon;
        }

        return null;
    }

    /// <summary>
    /// There is no default case; any other event kind matches nothing and is ignored.
    /// </summary>
    public void NotifyEvent(TutorialManagerTotemsEvents totemsEvent, params object[] args)
    {
        switch (totemsEvent)
        {
            case TutorialManagerTotemsEvents.TotemsOpened:
                HandleTotemsOpened();
                break;
            case TutorialManagerTotemsEvents.NoSpins:
                HandleTotemsNoSpins();
                break;
            case TutorialManagerTotemsEvents.SealWon:
                HandleTotemsSealWon();
                break;
        }
    }

    private void HandleTotemsOpened()
    {
        if (!tutorialTotemsIntro.IsTutorialCompleted())
        {
            tutorialTotemsIntro.StartTutorial();
        }
    }

    /// <summary>
    /// Both conditions must hold, e.g. with TotemsWonSeal true this tutorial never starts here,
    /// even if not completed.
    /// </summary>
    private void HandleTotemsNoSpins()
    {
        if (!tutorialTotemsNoSpins.IsTutorialCompleted() && !GameData.Instance.TotemsWonSeal)
        {
            tutorialTotemsNoSpins.StartTutorial();
        }
    }

    private void HandleTotemsSealWon()
    {
        if (!tutorialTotemsSealWon.IsTutorialCompleted())
        {
            tutorialTotemsSealWon.StartTutorial();
        }
    }
}
