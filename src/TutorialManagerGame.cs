/*
 * Routes game events to the right in-game tutorial. A level start is matched first against a fixed
 * table of level ids and then against special rules: a server-given special time or a bonus
 * episode. Crack, ice-chips and ice-layer events start their own tutorials, and the remaining
 * tutorials are started through public methods. Every tutorial is an inspector-assigned field, and
 * the active one is found by polling each flag in turn. A single optional callback runs on the
 * next TutorialFinished event.
 */
using System;
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManagerGame : TutorialManagerBase<TutorialGameBase>
{
    /// <summary>
    /// Set in Awake, so the last manager to wake wins. TutorialGameBase checks it for null before
    /// notifying.
    /// </summary>
    public static TutorialManagerGame Instance { get; set; }

    [SerializeField] private TutorialGameLimitedTime tutorialGameLimitedTime;
    [SerializeField] private TutorialGameChains tutorialGameChains;
    [SerializeField] private TutorialGameBonusLevel tutorialGameBonusLevel;
    [SerializeField] private TutorialGameSpikes tutorialGameSpikes;
    [SerializeField] private TutorialGameTrayBlocker tutorialGameTrayBlocker;
    [SerializeField] private TutorialGameCountdown tutorialGameCountdown;

    [SerializeField] private TutorialGameCracks tutorialGameCracks;
    [SerializeField] private TutorialGameGoldChips tutorialGameGoldChips;
    [SerializeField] private TutorialGameIceIntro tutorialGameIceIntro;
    [SerializeField] private TutorialGameIceChips tutorialGameIceChips;
    [SerializeField] private TutorialGameIceLayer tutorialGameIceLayer;
    [SerializeField] private TutorialGameFullStack tutorialGameFullStack;
    [SerializeField] private TutorialGameFullStackRestart tutorialGameFullStackRestart;
    [SerializeField] private TutorialGameDesperateSituation tutorialGameDesperateSituation;

    /// <summary>
    /// A single slot, so setting a new callback replaces any pending one.
    /// </summary>
    Action currentTutorialCallback;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// True when any of the fourteen tutorial fields reports itself active.
    /// </summary>
    public override bool IsAnyTutorialActive()
    {
        return GetActiveTutorial() != null;
    }

    public override TutorialGameBase GetActiveTutorial()
    {
        // Checked in a fixed order, so if two tutorials are active at once the earlier one in this
        // chain is returned.
        if (tutorialGameLimitedTime.IsTutorialActive)
        {
            return tutorialGameLimitedTime;
        }
        else if (tutorialGameChains.IsTutorialActive)
        {
            return tutorialGameChains;
        }
        else if (tutorialGameBonusLevel.IsTutorialActive)
        {
            return tutorialGameBonusLevel;
        }
        else if (tutorialGameSpikes.IsTutorialActive)
        {
            return tutorialGameSpikes;
        }
        else if (tutorialGameTrayBlocker.IsTutorialActive)
        {
            return tutorialGameTrayBlocker;
        }
        else if (tutorialGameCountdown.IsTutorialActive)
        {
            return tutorialGameCountdown;
        }
        else if (tutorialGameCracks.IsTutorialActive)
        {
            return tutorialGameCracks;
        }
        else if (tutorialGameGoldChips.IsTutorialActive)
        {
            return tutorialGameGoldChips;
        }
        else if (tutorialGameIceIntro.IsTutorialActive)
        {
            return tutorialGameIceIntro;
        }
        else if (tutorialGameIceChips.IsTutorialActive)
        {
            return tutorialGameIceChips;
        }
        else if (tutorialGameIceLayer.IsTutorialActive)
        {
            return tutorialGameIceLayer;
        }
        else if (tutorialGameFullStack.IsTutorialActive)
        {
            return tutorialGameFullStack;
        }
        else if (tutorialGameFullStackRestart.IsTutorialActive)
        {
            return tutorialGameFullStackRestart;
        }
        else if (tutorialGameDesperateSituation.IsTutorialActive)
        {
            return tutorialGameDesperateSituation;
        }
        
        return null;
    }

    public void NotifyEvent(TutorialManagerGameEvents gameEvent, params object[] args)
    {
        // args[0] must be a LevelDW for LevelStarted and a TutorialCategory for TutorialFinished.
        // The other events ignore args, and event values not listed here do nothing.
        switch (gameEvent)
        {
            case TutorialManagerGameEvents.LevelStarted:
                HandleLevelStarted((LevelDW)args[0]);
                break;

            case TutorialManagerGameEvents.CrackShowed:
                HandleCrackShowed();
                break;

            case TutorialManagerGameEvents.TutorialFinished:
                HandleTutorialFinished((TutorialCategory)args[0]);
                break;
            
            case TutorialManagerGameEvents.IceChipsGroup:
                HandleIceChipsGroup();
                break;

            case TutorialManagerGameEvents.IceLayerGroup:
                HandleIceLayerGroup();
                break;
        }
    }

    /// <summary>
    /// The callback fires on the next TutorialFinished event from any game tutorial, not only from
    /// the one active now.
    /// </summary>
    public void SetCallbackForActiveTutorial(Action callback)
    {
        currentTutorialCallback = callback;
    }

    public bool IsTutorialStartWithLevel(string levelId)
    {
        var tutorialStaticForLevel = GetUnfinishedTutorialForLevel(levelId);
        // Chains does not count as starting with the level, because its StartTutorial only waits
        // for the first chip move.
        return tutorialStaticForLevel != null && tutorialStaticForLevel.TutorialCategory != TutorialCategory.GameChains;
    }

    public bool IsTrayBlockerTutorial(string levelId)
    {
        var tutorialStaticForLevel = GetStaticTutorialForLevel(levelId);
        // Uses only the level table, so this is true only for "epi2_lev19" while the tray-blocker
        // tutorial is not completed.
        return tutorialStaticForLevel == tutorialGameTrayBlocker && !tutorialStaticForLevel.IsTutorialCompleted();
    }

    public bool StartGameFullStackTutorial(Action callback)
    {
        // Returns false and leaves the callback unset when the tutorial is already completed.
        if (!tutorialGameFullStack.IsTutorialCompleted())
        {
            tutorialGameFullStack.SetTutorialFinishedCallback(callback);
            tutorialGameFullStack.StartTutorial();

            return true;
        }
        
        return false;
    }

    public void StartGameFullStackRestartTutorial()
    {
        tutorialGameFullStackRestart.StartTutorial();
    }

    public bool IsTutorialGameDesperateSituationActive()
    {
        return tutorialGameDesperateSituation.IsTutorialActive;
    }

    public void StartGameDesperateSituationTutorial()
    {
        // A repeated request is ignored while the tutorial is running, rather than restarting it.
        if(tutorialGameDesperateSituation.IsTutorialActive) { return; }

        tutorialGameDesperateSituation.StartTutorial();
    }
	
	public void InterruptGameDesperateSituationTutorial()
	{
		tutorialGameDesperateSituation.InterruptTutorial();
	}

	public bool IsTutorialGameChainsActive()
	{
		return tutorialGameChains.IsTutorialActive;
	}

	/// <summary>
	/// Interrupting skips FinishTutorial, so no TutorialFinished event arrives and any stored
	/// callback stays pending.
	/// </summary>
	public void InterruptGameChainsTutorial()
	{
		tutorialGameChains.InterruptTutorial();
	}

	private void HandleLevelStarted(LevelDW levelDW)
    {
        TutorialBase tutorialBase = GetUnfinishedTutorialForLevel(levelDW.LevelId);
        
		if (tutorialBase != null)
        {
            // The ice intro needs the level id to pick its highlight and to record completion per
            // level, so it gets its own start call.
            if (tutorialBase == tutorialGameIceIntro)
            {
                tutorialGameIceIntro.StartTutorialForLevel(levelDW.LevelId);
            }
            else
            {
                tutorialBase.StartTutorial();
            }
        }
    }

    private void HandleCrackShowed()
    {
        if (!tutorialGameCracks.IsTutorialCompleted() && !tutorialGameCracks.IsTutorialActive)
        {
            tutorialGameCracks.StartTutorial();
        }
    }

    private void HandleTutorialFinished(TutorialCategory tutorialCategory)
    {
        // The category is ignored: whichever game tutorial finishes next runs the stored callback
        // once, and then the slot is cleared.
        if (currentTutorialCallback != null)
        {
            currentTutorialCallback();
            currentTutorialCallback = null;
        }
    }

    private void HandleIceChipsGroup()
    {
        if (!tutorialGameIceChips.IsTutorialCompleted())
        {
            LeanTween.delayedCall(1.0f, tutorialGameIceChips.StartTutorial);
        }
    }

    private void HandleIceLayerGroup()
    {
        if (!tutorialGameIceLayer.IsTutorialCompleted())
        {
            LeanTween.delayedCall(1.0f, tutorialGameIceLayer.StartTutorial);
        }
    }

    /// <summary>
    /// A level in the fixed table never falls back to the special rules, and if its tutorial is
    /// completed the result is null. For example, "epi2_lev2" with spikes done gives null even if
    /// that level has a special time. Levels outside the table, and ice-intro levels already done
    /// for that id, go on to the special rules.
    /// </summary>
    TutorialBase GetUnfinishedTutorialForLevel(string levelId)
    {
        var tutorialStaticForLevel = GetStaticTutorialForLevel(levelId);

        if (tutorialStaticForLevel != null)
        {
            return tutorialStaticForLevel.IsTutorialCompleted() ? null : tutorialStaticForLevel;
        }

        return GetSpecialTutorialForLevel(levelId);
    }

    /// <summary>
    /// Maps level ids to their tutorial. The two ice-intro levels return null once completed for
    /// that id, so they are then treated as unmapped.
    /// </summary>
    TutorialBase GetStaticTutorialForLevel(string levelId)
    {
        switch (levelId)
        {
            case "epi1_lev2":
                return tutorialGameChains;

            case "epi2_lev2":
                return tutorialGameSpikes;

            case "epi2_lev19":
                return tutorialGameTrayBlocker;

            case "epi3_lev0":
                return tutorialGameCountdown;

            case "epi6_lev0":
                return tutorialGameGoldChips;

            case "epi8_lev0":
            case "epi9_lev0":
				return tutorialGameIceIntro.IsTutorialCompletedForLevel(levelId) ? null : tutorialGameIceIntro;

            default:
                return null;
        }
    }

    private TutorialBase GetSpecialTutorialForLevel(string levelId)
    {
        // Limited time is checked before bonus, so a bonus-episode level with a special time gets
        // the limited-time tutorial while that one is uncompleted.
        if (Singleton<ServerConfig>.Instance.SpecialTimeForLevel(levelId) != null 
            && !tutorialGameLimitedTime.IsTutorialCompleted())
        {
            return tutorialGameLimitedTime;
        }

        // The bonus test looks at whatever episode LevelsStorage.Instance.Episode() returns, not
        // at levelId.
        if (LevelsStorage.Instance.Episode().IsBonusEpisode && !tutorialGameBonusLevel.IsTutorialCompleted())
        {
            return tutorialGameBonusLevel;
        }

        return null;
    }
}
