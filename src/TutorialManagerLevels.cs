/*
 * Routes levels-screen events to the tutorials that teach them. Callers pass an event kind and
 * positional arguments to NotifyEvent, which casts them and hands them to one handler. Each
 * handler that starts tutorials tests the episode, level count, chest or map piece ID plus
 * completion state, and starts at most one tutorial per event. GetActiveTutorial scans the same
 * tutorial references in a fixed order so other code can ask whether one is running. A single
 * callback slot lets a caller run code once when the next TutorialFinished event arrives.
 */
using System;
using UnityEngine;

public class TutorialManagerLevels : TutorialManagerBase<TutorialLevelsBase>
{
    /// <summary>
    /// Set in Awake, so it is null before this component awakes and, with more than one instance,
    /// points at whichever awoke last.
    /// </summary>
    public static TutorialManagerLevels Instance { get; set; }

    /// <summary>
    /// Tutorial references are assigned in the Inspector; the handlers and GetActiveTutorial call
    /// members on them without null checks.
    /// </summary>
    [SerializeField]
    private TutorialLevelsIntro tutorialLevelsIntro;

    [SerializeField]
    private TutorialLevelsContinue tutorialLevelsContinue;

    [SerializeField]
    private TutorialLevelsBeforeChest tutorialLevelsBeforeChest;
    
    [SerializeField]
    private TutorialLevelsBeforeLimitedTime tutorialLevelsBeforeLimitedTime;

    [SerializeField]
    private TutorialLevelsPack1FirstSeal tutorialLevelsPack1FirstSeal;

    [SerializeField]
    private TutorialLevelsFinalChestSuccess tutorialLevelsFinalChestSuccess;

    [SerializeField]
    private TutorialLevelsFinalChestFail tutorialLevelsFinalChestFail;

    [SerializeField]
    private TutorialLevelsPack2MapTotems tutorialLevelsPack2MapTotems;

    [SerializeField]
    private TutorialLevelsPack3AfterChest tutorialLevelsPack3AfterChest;

    [SerializeField]
    private TutorialLevelsPack5MapQuestShip tutorialLevelsPack5MapQuestShip;

    [SerializeField]
    private TutorialLevelsPack6FinalChestReceived tutorialLevelsPack6FinalChestReceived;
    
    [SerializeField]
    private TutorialLevelsPack7FirstEmptyChest tutorialLevelsPack7FirstEmptyChest;

    [SerializeField]
    private TutorialLevelsPack7SecondEmptyChest tutorialLevelsPack7SecondEmptyChest;

    [SerializeField]
    private TutorialLevelsPack89EmptyChest tutorialLevelsPack89EmptyChest;

    [SerializeField]
    private TutorialLevelsPack10Intro tutorialLevelsPack10Intro;

    [SerializeField]
    private TutorialLevelsPack10Timeout tutorialLevelsPack10Timeout;

    [SerializeField]
    private TutorialLevelsPack10FinalChestReached tutorialLevelsPack10FinalChestReached;

    /// <summary>
    /// Single slot filled by SetCallbackForActiveTutorial and consumed by the next TutorialFinished
    /// event; setting it again before that replaces the earlier callback.
    /// </summary>
    private System.Action currentTutorialCallback = null;

    private void Awake()
    {
        Instance = this;
    }

    public override bool IsAnyTutorialActive()
    {
        return GetActiveTutorial() != null;
    }

    /// <summary>
    /// Returns the first tutorial, in field declaration order, whose IsTutorialActive is true, or
    /// null if none is; if two were active at once the earlier check wins, e.g. the intro over the
    /// continue tutorial.
    /// </summary>
    public override TutorialLevelsBase GetActiveTutorial()
    {
        if (tutorialLevelsIntro.IsTutorialActive)
        {
            return tutorialLevelsIntro;
        }

        if (tutorialLevelsContinue.IsTutorialActive)
        {
            return tutorialLevelsContinue;
        }

        if (tutorialLevelsBeforeChest.IsTutorialActive)
        {
            return tutorialLevelsBeforeChest;
        }

        if (tutorialLevelsBeforeLimitedTime.IsTutorialActive)
        {
            return tutorialLevelsBeforeLimitedTime;
        }

        if (tutorialLevelsPack1FirstSeal.IsTutorialActive)
        {
            return tutorialLevelsPack1FirstSeal;
        }

        if (tutorialLevelsFinalChestSuccess.IsTutorialActive)
        {
            return tutorialLevelsFinalChestSuccess;
        }

        if (tutorialLevelsFinalChestFail.IsTutorialActive)
        {
            return tutorialLevelsFinalChestFail;
        }

        if (tutorialLevelsPack2MapTotems.IsTutorialActive)
        {
            return tutorialLevelsPack2MapTotems;
        }

        if (tutorialLevelsPack3AfterChest.IsTutorialActive)
        {
            return tutorialLevelsPack3AfterChest;
        }

        if (tutorialLevelsPack5MapQuestShip.IsTutorialActive)
        {
            return tutorialLevelsPack5MapQuestShip;
        }

        if (tutorialLevelsPack6FinalChestReceived.IsTutorialActive)
        {
            return tutorialLevelsPack6FinalChestReceived;
        }

        if (tutorialLevelsPack7FirstEmptyChest.IsTutorialActive)
        {
            return tutorialLevelsPack7FirstEmptyChest;
        }

        if (tutorialLevelsPack7SecondEmptyChest.IsTutorialActive)
        {
            return tutorialLevelsPack7SecondEmptyChest;
        }

        if (tutorialLevelsPack89EmptyChest.IsTutorialActive)
        {
            return tutorialLevelsPack89EmptyChest;
        }

        if (tutorialLevelsPack10Intro.IsTutorialActive)
        {
            return tutorialLevelsPack10Intro;
        }

        if (tutorialLevelsPack10Timeout.IsTutorialActive)
        {
            return tutorialLevelsPack10Timeout;
        }

        if (tutorialLevelsPack10FinalChestReached.IsTutorialActive)
        {
            return tutorialLevelsPack10FinalChestReached;
        }

        return null;
    }

    /// <summary>
    /// Each event expects its arguments by position and type, e.g. LevelClicked needs an EpisodeDW
    /// at args[0] and a LevelDW at args[1]. A missing argument throws IndexOutOfRangeException and
    /// a wrong type throws InvalidCastException; for SealBoxOpened the boxed value must be an int
    /// for the unboxing cast to succeed. Event kinds without a case are ignored.
    /// </summary>
    public void NotifyEvent(TutorialManagerLevelsEvents levelsEvent, params object[] args)
    {
        switch (levelsEvent)
        {
            case TutorialManagerLevelsEvents.LevelsOpened:
                HandleLevelsOpened((EpisodeDW)args[0]);
                break;
            case TutorialManagerLevelsEvents.LevelClicked:
                HandleLevelClicked((EpisodeDW)args[0], (LevelDW)args[1]);
                break;
            case TutorialManagerLevelsEvents.TutorialFinished:
                HandleTutorialFinished((TutorialCategory)args[0]);
                break;
            case TutorialManagerLevelsEvents.ChestContentReceived:
                HandleChestContentReceived((EpisodeDW)args[0], (ChestDW)args[1]);
                break;
            case TutorialManagerLevelsEvents.FinalChestReached:
                HandleFinalChestReached((EpisodeDW)args[0], (FinalChestElement)args[1]);
                break;
            case TutorialManagerLevelsEvents.MapPieceUnlocked:
                HandleMapPieceReceived((EpisodeDW)args[0], (MapRegionDW)args[1]);
                break;
            case TutorialManagerLevelsEvents.SealBoxOpened:
                HandleSealBoxOpened((int)args[0]);
                break;
            case TutorialManagerLevelsEvents.SealSceneUnloaded:
                HandleSealSceneUnloaded((EpisodeDW)args[0]);
                break;
        }
    }

    /// <summary>
    /// Stores the action to run once when the next TutorialFinished event arrives; passing null
    /// clears the slot.
    /// </summary>
    public void SetCallbackForActiveTutorial(System.Action callback)
    {
        currentTutorialCallback = callback;
    }

    /// <summary>
    /// Conditions are checked in order and only the first match starts. Every branch needs its
    /// tutorial not yet completed; the intro needs only episode 0, so while it is incomplete it
    /// wins where a later branch would also match, e.g. episode 0 with CompletedLevelCount 1 starts
    /// the intro, not the continue tutorial. Episode 10 branches use counts 0 and 17; any other
    /// count starts nothing.
    /// </summary>
    private void HandleLevelsOpened(EpisodeDW episodeDW)
    {
        if (!tutorialLevelsIntro.IsTutorialCompleted() && episodeDW.EpisodeId == 0)
        {
            tutorialLevelsIntro.StartTutorial();
        }
        else if (!tutorialLevelsContinue.IsTutorialCompleted() && episodeDW.EpisodeId == 0 && episodeDW.CompletedLevelCount == 1)
        {
            tutorialLevelsContinue.StartTutorial();
        }
        else if (!tutorialLevelsBeforeChest.IsTutorialCompleted() && episodeDW.EpisodeId == 0 && episodeDW.CompletedLevelCount == 3)
        {
            tutorialLevelsBeforeChest.StartTutorial();
        }
        else if (!tutorialLevelsBeforeLimitedTime.IsTutorialCompleted() && episodeDW.EpisodeId == 0 && episodeDW.CompletedLevelCount == 11)
        {
            tutorialLevelsBeforeLimitedTime.StartTutorial();
        }
        else if (!tutorialLevelsPack10Intro.IsTutorialCompleted() && episodeDW.EpisodeId == 10 && episodeDW.CompletedLevelCount == 0)
        {
            tutorialLevelsPack10Intro.StartTutorial();
        }
        else if (!tutorialLevelsPack10Timeout.IsTutorialCompleted() && episodeDW.EpisodeId == 10 && episodeDW.CompletedLevelCount == 17)
        {
            tutorialLevelsPack10Timeout.StartTutorial();
        }
    }

    /// <summary>
    /// Forwards a level click only to the intro or the before-limited-time tutorial, and only while
    /// it is active; if both were active the intro alone receives it.
    /// </summary>
    private void HandleLevelClicked(EpisodeDW episodeDW, LevelDW levelDW)
    {
        if (tutorialLevelsIntro.IsTutorialActive)
        {
            tutorialLevelsIntro.LevelCrystalClicked();
        }
        else if (tutorialLevelsBeforeLimitedTime.IsTutorialActive)
        {
            tutorialLevelsBeforeLimitedTime.LevelCrystalClicked();
        }
    }

    private void HandleTutorialFinished(TutorialCategory tutorialCategory)
    {
        // The callback is invoked and then cleared, so each one runs at most once; a callback set
        // from inside the invoked action is cleared by the following line.
        if(currentTutorialCallback != null)
        {
            currentTutorialCallback();
            currentTutorialCallback = null;
        }
    }

    /// <summary>
    /// Chest IDs are compared with ordinal, case-sensitive string equality, so only these exact IDs
    /// start a tutorial, and one event starts at most one.
    /// </summary>
    private void HandleChestContentReceived(EpisodeDW episodeDW, ChestDW chestDW)
    {
        if (!tutorialLevelsFinalChestSuccess.IsTutorialCompleted() && chestDW.Id == "FinalChest_Epi0")
        {
            tutorialLevelsFinalChestSuccess.StartTutorial();
        }
        else if (!tutorialLevelsPack3AfterChest.IsTutorialCompleted() && chestDW.Id == "Chest_Epi2")
        {
            tutorialLevelsPack3AfterChest.StartTutorial();
        }
        else if (!tutorialLevelsPack6FinalChestReceived.IsTutorialCompleted() && chestDW.Id == "FinalChest_Epi5")
        {
            tutorialLevelsPack6FinalChestReceived.StartTutorial();
        }
        else if (!tutorialLevelsPack7FirstEmptyChest.IsTutorialCompleted() && chestDW.Id == "Chest_Epi6")
        {
            tutorialLevelsPack7FirstEmptyChest.StartTutorial();
        }
        else if (!tutorialLevelsPack7SecondEmptyChest.IsTutorialCompleted() && chestDW.Id == "FinalChest_Epi6")
        {
            tutorialLevelsPack7SecondEmptyChest.StartTutorial();
        }
        else if (!tutorialLevelsPack89EmptyChest.IsTutorialCompleted() && chestDW.Id == "FinalChest_Epi8_Epi9_Empty")
        {
            tutorialLevelsPack89EmptyChest.StartTutorial();
        }
    }

    /// <summary>
    /// The episode 10 chest is tested first. Any other locked final chest, or the episode 10 chest
    /// once its own tutorial is completed, starts the fail tutorial if that is not yet completed;
    /// an unlocked chest never does.
    /// </summary>
    private void HandleFinalChestReached(EpisodeDW episodeDW, FinalChestElement finalChestElement)
    {
        if (!tutorialLevelsPack10FinalChestReached.IsTutorialCompleted() && finalChestElement.Chest.Id == "FinalChest_Epi10")
        {
            tutorialLevelsPack10FinalChestReached.StartTutorial();
        }
        else if (!tutorialLevelsFinalChestFail.IsTutorialCompleted() && !finalChestElement.Unlocked)
        {
            tutorialLevelsFinalChestFail.StartTutorial();
        }
    }

    /// <summary>
    /// Piece IDs must match exactly; any other piece, or a matching one whose tutorial is already
    /// completed, starts nothing.
    /// </summary>
    private void HandleMapPieceReceived(EpisodeDW episodeDW, MapRegionDW mapRegionDW)
    {
        if (!tutorialLevelsPack2MapTotems.IsTutorialCompleted() && mapRegionDW.PieceId == "Map12")
        {
            tutorialLevelsPack2MapTotems.StartTutorial();
        }
        else if (!tutorialLevelsPack5MapQuestShip.IsTutorialCompleted() && mapRegionDW.PieceId == "Map1")
        {
            tutorialLevelsPack5MapQuestShip.StartTutorial();
        }
    }

    /// <summary>
    /// Starts the first-seal tutorial on any seal box opening until that tutorial is completed.
    /// </summary>
    private void HandleSealBoxOpened(int sealId)
    {
        if (!tutorialLevelsPack1FirstSeal.IsTutorialCompleted())
        {
            tutorialLevelsPack1FirstSeal.StartTutorial();
        }
    }

    /// <summary>
    /// Passes the scene-unloaded notice to the first-seal tutorial only while it is running;
    /// otherwise the event is dropped.
    /// </summary>
    private void HandleSealSceneUnloaded(EpisodeDW episodeDW)
    {
        if (tutorialLevelsPack1FirstSeal.IsTutorialActive)
        {
            tutorialLevelsPack1FirstSeal.SealSceneUnloaded();
        }
    }
}
