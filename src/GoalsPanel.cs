/*
 * Slides in a panel after a level showing the next goals. The main goal is the nearest quest, map
 * or chest still ahead, and a second element shows star progress toward the episode's three-star
 * chest. Activate fills both goal elements and enables the panel only if at least one was set.
 * Enabling starts a tween to endPos, and disabling snaps the panel back to startPos so the next
 * show slides in again. The big quest episode never shows the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalsPanel : MonoBehaviour
{
    [SerializeField]
    private GoalsElement mainGoalElement;
    [SerializeField]
    private GoalsElement questGoalElement;

    [SerializeField]
    private Sprite defaultGoal;
    [SerializeField]
    private Sprite chestGoal;
    [SerializeField]
    private Sprite mapGoal;
    [SerializeField]
    private Sprite threeStarsGoal;
    [SerializeField]
    private Sprite questGoal;

    private float startPos = -491f;
    private float endPos = -355.5f;

    public void Activate()
    {
        if (GameManager.Instance.EpisodeIndex == LevelsStorage.BigQuestEpisodeNum)
        {
            return;
        }

        bool hasGoal = SetMainGoal();
        // SetThreeStarsChestGoal comes first in the OR so it runs even when a main goal was set;
        // with the operands swapped, short-circuiting would skip it.
        hasGoal = SetThreeStarsChestGoal() || hasGoal;

        if (hasGoal)
        {
            gameObject.SetActive(true);
        }
    }

    void OnEnable()
    {
        LeanTween.moveLocalX(gameObject, endPos, 0.4f);
    }

    void OnDisable()
    {
        // Zero duration makes the reset immediate rather than animated.
        LeanTween.moveLocalX(gameObject, startPos, 0);
        gameObject.SetActive(false);
    }

    //helpers
    bool SetMainGoal()
    {
        int episodeIndex = GameManager.Instance.EpisodeIndex;
        int levelInd = GameManager.Instance.LevelIndex;

        int nextQuest = LevelsStorage.Instance.GetNextUncompletedQuest(episodeIndex, levelInd) + 1;
        int nextChest = LevelsStorage.Instance.GetNextUncompletedChestIndex(episodeIndex, levelInd) + 1;
        int nextMap = LevelsStorage.Instance.GetNextUncompletedMap(episodeIndex, levelInd) + 1;

        // Every candidate goal below is measured against this one level number.
        int completedLvl = LevelsStorage.Instance.GetFakeIndex(episodeIndex, LevelsStorage.Instance.CompletedLevelCount(episodeIndex));
        // How many levels remain to the next goal of that kind; a negative value means it is
        // already passed.
        float levelsToChest = nextChest - completedLvl;
        float levelsToMap = nextMap - completedLvl;
        float levelsToQuest = nextQuest - completedLvl;

        // A quest still ahead always wins. Otherwise the nearer of map and chest is chosen: with
        // completedLvl 10, nextMap 14 and nextChest 12 the distances are 4 and 2, so the chest is
        // shown. When both are non-negative and equal, neither branch matches and the method
        // returns false.
        if (levelsToQuest >= 0)
        {
            SetMainGoalQuest(completedLvl, nextQuest);
            return true;
        }
        else if (levelsToMap >= 0 && (levelsToMap < levelsToChest || levelsToChest < 0))
        {
            SetMainGoalMap(completedLvl, nextMap);
            return true;
        }
        else if (levelsToChest >= 0 && (levelsToChest < levelsToMap || levelsToMap < 0))
        {
            SetMainGoalChest(completedLvl, nextChest);
            return true;
        }

        return false;
    }

    private void SetMainGoalQuest(int level, int nextQuest)
    {
        mainGoalElement.Show(questGoal, level, nextQuest, SmartLocalization.LanguageManager.Instance.GetTextValue("win_goals_Levels"));
    }

    private void SetMainGoalChest(int level, int nextChest)
    {
        mainGoalElement.Show(chestGoal, level, nextChest, SmartLocalization.LanguageManager.Instance.GetTextValue("win_goals_Levels"));
    }

    private void SetMainGoalMap(int level, int nextMap)
    {
        mainGoalElement.Show(mapGoal, level, nextMap, SmartLocalization.LanguageManager.Instance.GetTextValue("win_goals_Levels"));
    }

    private bool SetThreeStarsChestGoal()
    {
        int episodeIndex = GameManager.Instance.EpisodeIndex;
        // The target is three stars per level, not counting hidden levels; 20 such levels give 60.
        // The player's current episode total is shown against it.
        int maxStars = LevelsStorage.Instance.LevelCountNoHidden(episodeIndex) * 3;
        int playerStars = GameStateManager.Instance.EpisodeStars[episodeIndex];

        // The map found for the episode's last level decides whether a three-star chest exists.
        // The goal shows only when such a map exists and its chest has not been collected.
        MapRegion mapRegion = LevelsStorage.Instance.GetMapForIndex(episodeIndex, LevelsStorage.Instance.LevelCount(episodeIndex) - 1);
        bool showGoal = false;

        if(mapRegion != null && !LevelsStorage.Instance.GetThreeStarsChestGot(episodeIndex))
        {
            //chest to reach - good
            showGoal = true;
        }    

        if(showGoal)
        {
            questGoalElement.Show(threeStarsGoal, playerStars, maxStars, SmartLocalization.LanguageManager.Instance.GetTextValue("win_goals_Stars"));
        }

        return showGoal;
    }
}
