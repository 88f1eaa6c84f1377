/*
 * Singleton that decides which tutorial, if any, a level runs. Levels map to a tutorial type, and
 * a type counts as done once PlayerPrefs holds 1 under "TutorialType" plus the type. StartTutorial
 * defers to StartInternal, which shows the level's overlay or, with nothing left to teach, starts
 * the game countdown at once. RemoveAll broadcasts OnRemoveAll to the shown tutorials, and OnLose
 * can hold a lose callback behind the stack tutorial.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public static TutorialController Instance;

    public Action OnRemoveAll;

    private Action _callback;

    public TutorialGameFirstShow tutorialGameFirst;
    public TutorialStack tutorialStack;
    public TutorialChipContent tutorialLinked;
    public TutorialBoosters tutorialBoosters;
    public TutorialChains tutorialChains;
    public TutorialSpikes tutorialSpikes;
    public TutorialCountdown tutorialCountdown;
    public TutorialTrayBlocker tutorialTrayBlocker;
    public Button _pauseButton;

    private Dictionary<string, TutorialType> levelsTutors;
    private bool isActive = false;
    private ChipBehavior chipToSelect;

    private void Awake()
    {
        // Must be set before HideAllTutorials, because each Hide calls back into
        // TutorialController.Instance.
        Instance = this;
        levelsTutors = new Dictionary<string, TutorialType>();
        levelsTutors.Add("epi0_lev0", TutorialType.First);
        levelsTutors.Add("epi0_lev6", TutorialType.Boosters);
        levelsTutors.Add("epi0_lev13", TutorialType.Linked);
        levelsTutors.Add("epi1_lev2", TutorialType.Chains);
        levelsTutors.Add("epi2_lev2", TutorialType.Spikes);
        levelsTutors.Add("epi14_lev0", TutorialType.Countdown);
        levelsTutors.Add("epi2_lev19", TutorialType.TrayBlock);

        HideAllTutorials();

        // The boosters panel shows once the boosters tutorial is done, or when the EditorMode pref
        // is 1.
        GameWindow.Instance.EnableBoostersPanel(PlayerPrefs.GetInt("TutorialType" + TutorialType.Boosters, 0) == 1 || PlayerPrefs.GetInt("EditorMode", 0) == 1);
    }

    public void StartTutorial()
    {
        // Invoked by method name, so StartInternal must keep that name.
        Invoke("StartInternal", 0.5f);
    }

    public void StartInternal()
    {
        // isActive lets StartCountdown run once per start; the Hide calls made from Awake find it
        // false and do nothing.
        isActive = true;
        string levelId = GameManager.Instance.LevelId;

        if (!HasUnfinishedTutorialForLevel(levelId))
        {
            StartCountdown();
            return;
        }

        switch (levelId)
        {
            case "epi0_lev0":
                tutorialGameFirst.Show();
                break;
            case "epi0_lev6":
                tutorialBoosters.Show();
                break;
            case "epi0_lev13":
                tutorialLinked.Show();
                break;
            case "epi1_lev2":
                // The chains overlay waits until a chained chip finishes moving, and the boosters
                // panel stays hidden until then.
                if (PlayerPrefs.GetInt("TutorialType" + TutorialType.Chains, 0) == 0)
                {
                    GameWindow.Instance.EnableBoostersPanel(false);
                    GameManager.Instance.OnChipEndMove += ActivateChainsTutorial;
                }
                break;
            case "epi2_lev2":
                tutorialSpikes.Show();
                break;
            case "epi14_lev0":
                tutorialCountdown.Show();
                break;
            case "epi2_lev19":
                tutorialTrayBlocker.Show();
                break;
        }
    }

    private void HideAllTutorials()
    {
        tutorialGameFirst.Hide();
        tutorialStack.Hide();
        tutorialBoosters.Hide();
        tutorialLinked.Hide();
        tutorialChains.Hide();
        tutorialSpikes.Hide();
        tutorialCountdown.Hide();
        tutorialTrayBlocker.Hide();
    }

    public void SetPauseButtonEnabled(bool state)
    {
        _pauseButton.interactable = state;
    }

    public void StartCountdown()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
        GameWindow.Instance.StartCountdown();
    }

    /// <summary>
    /// Returns true while the current level's tutorial is unfinished.
    /// </summary>
    public bool CheckSkipAppearEffect()
    {
        string levelId = GameManager.Instance.LevelId;

        if (levelsTutors.ContainsKey(levelId) && levelId != "epi0_lev5")
        {
            return PlayerPrefs.GetInt("TutorialType" + levelsTutors[levelId], 0) == 0;
        }
                
        return false;
    }

    /// <summary>
    /// In episode 0 below level 6, and until the stack tutorial is done, the callback is held and
    /// RemoveAll runs it while that overlay is active; in all other cases it runs at once.
    /// </summary>
    public void OnLose(Action callback)
    {
        _callback = callback;
        if (PlayerPrefs.GetInt("TutorialType" + TutorialType.Stack, 0) == 0 && GameManager.Instance.EpisodeIndex == 0 && GameManager.Instance.LevelIndex < 6)
        {
            tutorialStack.Show();
        }
        else if (_callback != null)
        {
            _callback();
            _callback = null;
        }
    }

    public void RemoveAll()
    {
        // Tutorials subscribe in Show and unsubscribe in Hide, so this reaches only overlays
        // currently shown.
        if (OnRemoveAll != null)
            OnRemoveAll();
        if (tutorialStack.Active())
        {
            if (_callback != null)
            {
                _callback();
                _callback = null;
            }
        }
    }

    private void ActivateChainsTutorial(ChipBehavior chip)
    {
        // Only the first chained chip to finish a move starts the overlay; chipToSelect stays set
        // until CloseChainsTutorial clears it.
        if (chip.Chip.Chains > 0 && chipToSelect == null)
        {
            chipToSelect = chip;
            chipToSelect.SetEffectState(true);
            tutorialChains.Show();
        }
    }

    /// <summary>
    /// Expects ActivateChainsTutorial to have set chipToSelect.
    /// </summary>
    public void CloseChainsTutorial()
    {
        chipToSelect.SetEffectState(false);
        GameWindow.Instance.EnableBoostersPanel(true);

        GameManager.Instance.OnChipEndMove -= ActivateChainsTutorial;
        chipToSelect = null;
    }

    public bool IsTrayBlockerTutorial(string levelId)
    {
        return levelId == "epi2_lev19" && PlayerPrefs.GetInt("TutorialType" + TutorialType.TrayBlock, 0) == 0;
    }

    public bool HasUnfinishedTutorialForLevel(string levelId)
    {
        return levelsTutors.ContainsKey(levelId) && PlayerPrefs.GetInt("TutorialType" + levelsTutors[levelId], 0) == 0;
    }
}
