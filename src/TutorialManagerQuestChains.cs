/*
 * Starts the quest-chains tutorials: opening the quest chains screen starts the intro and a
 * chest-unlock event starts the chest-unlocked tutorial, each only while not yet completed.
 * GetActiveTutorial returns the first active one, intro before chest-unlocked, and Instance is set
 * in Awake.
 */
using UnityEngine;

public class TutorialManagerQuestChains : TutorialManagerBase<TutorialBase>
{
    public static TutorialManagerQuestChains Instance { get; set; }

    [SerializeField]
    private TutorialQuestChainsIntro tutorialQuestChainsIntro;

    [SerializeField]
    private TutorialQuestChainsChestUnlocked tutorialQuestChainsChestUnlocked;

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
        if (tutorialQuestChainsIntro.IsTutorialActive)
        {
            return tutorialQuestChainsIntro;
        }

        if (tutorialQuestChainsChestUnlocked.IsTutorialActive)
        {
            return tutorialQuestChainsChestUnlocked;
        }

        return null;
    }

    /// <summary>
    /// Other event kinds fall to the default case and are ignored.
    /// </summary>
    public void NotifyEvent(TutorialManagerQuestChainsEvents qcEvent, params object[] args)
    {
        switch (qcEvent)
        {
            case TutorialManagerQuestChainsEvents.QuestChainsOpened:
                HandleQCOpened();
                break;
            case TutorialManagerQuestChainsEvents.ChestUnlocked:
                HandleChestUnlocked();
                break;
            default:
                break;
        }
    }

    private void HandleQCOpened()
    {
        if (!tutorialQuestChainsIntro.IsTutorialCompleted())
        {
            tutorialQuestChainsIntro.StartTutorial();
        }
    }

    /// <summary>
    /// Runs on every chest-unlock event, so the tutorial starts on the first one seen while it is
    /// incomplete.
    /// </summary>
    private void HandleChestUnlocked()
    {
        if (!tutorialQuestChainsChestUnlocked.IsTutorialCompleted())
        {
            tutorialQuestChainsChestUnlocked.StartTutorial();
        }
    }
}
