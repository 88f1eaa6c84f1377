/*
 * Starts and advances the map-screen tutorials in response to events posted through NotifyEvent.
 * Opening the map starts the intro until it is completed, and only after that considers the
 * seals-adaptation intro, gated by a GameData flag. Map-piece and seals-button clicks are
 * forwarded only to the matching tutorial while it is active. GetActiveTutorial reports the first
 * active one of the three in field order, and Instance is set in Awake.
 */
using UnityEngine;

public class TutorialManagerMap : TutorialManagerBase<TutorialBase>
{
    public static TutorialManagerMap Instance { get; set; }

    [SerializeField]
    private TutorialMapIntro tutorialMapIntro;

    [SerializeField]
    private TutorialMapParallelFreezePacks tutorialMapParallelFreezePacks;

    [SerializeField]
    private TutorialMapSealsAdaptationIntro tutorialMapSealsAdaptationIntro;

    private void Awake()
    {
        Instance = this;
    }

    public override bool IsAnyTutorialActive()
    {
        return GetActiveTutorial() != null;
    }

    /// <summary>
    /// Returns the first active tutorial in the order intro, parallel freeze packs, seals
    /// adaptation, or null.
    /// </summary>
    public override TutorialBase GetActiveTutorial()
    {
        if (tutorialMapIntro.IsTutorialActive)
        {
            return tutorialMapIntro;
        }

        if (tutorialMapParallelFreezePacks.IsTutorialActive)
        {
            return tutorialMapParallelFreezePacks;
        }

        if (tutorialMapSealsAdaptationIntro.IsTutorialActive)
        {
            return tutorialMapSealsAdaptationIntro;
        }

        return null;
    }

    /// <summary>
    /// Unknown event kinds fall to the default case and do nothing.
    /// </summary>
    public void NotifyEvent(TutorialManagerMapEvents mapEvent, params object[] args)
    {
        switch (mapEvent)
        {
            case TutorialManagerMapEvents.MapOpened:
                HandleMapOpened();
                break;
            case TutorialManagerMapEvents.MapPieceClicked:
                HandleMapPieceClicked();
                break;
            case TutorialManagerMapEvents.ParallelFreezePacksReceived:
                HandleParallelFreezePacksUnlocked();
                break;
            case TutorialManagerMapEvents.SealsButtonClicked:
                HandleSealButtonClicked();
                break;
            default:
                break;
        }
    }

    public bool IsTutorialMapIntroCompleted()
    {
        return tutorialMapIntro.IsTutorialCompleted();
    }

    /// <summary>
    /// The else-if order means the seals-adaptation intro can start only on a map opening once the
    /// map intro is completed, and only while GameData.ShowSealsAdaptationTutorial is true.
    /// </summary>
    private void HandleMapOpened()
    {
        if (!tutorialMapIntro.IsTutorialCompleted())
        {
            tutorialMapIntro.StartTutorial();
        }
        else if (!tutorialMapSealsAdaptationIntro.IsTutorialCompleted() && GameData.Instance.ShowSealsAdaptationTutorial)
        {
            tutorialMapSealsAdaptationIntro.StartTutorial();
        }
    }

    private void HandleMapPieceClicked()
    {
        if (tutorialMapIntro.IsTutorialActive)
        {
            tutorialMapIntro.MapPieceClicked();
        }
    }

    private void HandleParallelFreezePacksUnlocked()
    {
        if (!tutorialMapParallelFreezePacks.IsTutorialCompleted())
        {
            tutorialMapParallelFreezePacks.StartTutorial();
        }
    }

    private void HandleSealButtonClicked()
    {
        if (tutorialMapSealsAdaptationIntro.IsTutorialActive)
        {
            tutorialMapSealsAdaptationIntro.SealsButtonClicked();
        }
    }
}
