/*
 * Manages the chains over the totems until the player has completed every lock's level in the
 * totem episode. On each enable it counts completed locks, animates the lock for a level just
 * finished from the totem map, and hides the others. Once all locks are completed, it fades the
 * chains out and marks the quest complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class TotemsChains : MonoBehaviour
{
    [SerializeField]
    private RectTransform chainsImage;

    [SerializeField]
    private GameObject chainsObj;

    [SerializeField]
    private List<TotemsLock> locks = new List<TotemsLock>();

    private static System.Action ue;

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        // Once the quest is saved as complete, the chains logic no longer runs.
        if (PlayerPrefs.GetInt("TotemQuestComplete", 0) == 1)
        {
            return;
        }

        string levelToCheck;
        int completedLocks = 0;

        foreach (TotemsLock t in locks)
        {
            // Every lock points to a level in the totem episode.
            levelToCheck = LevelsStorage.Instance.GetLevelId(LevelsStorage.TotemEpisodeNum, t.LevelNum);
            if (GameStateManager.Instance.IsCompleted(levelToCheck))
            {
                completedLocks++;

                // Only the lock for the level just played from the totems gets the breaking
                // animation. Other completed locks disappear at once.
                if (GameStateManager.Instance.isTotemEpisode && t.LevelNum == GameStateManager.Instance.SelectedLevel)
                {
                    LeanTween.delayedCall(0.3f, t.Anim);
                }
                else
                {
                    t.Hide();
                }
            }
        }
        // Clears the flag so the break animation is not replayed on the next enable.
        GameStateManager.Instance.isTotemEpisode = false;

        if (completedLocks == locks.Count)
        {
            ScreenLock.Instance.Activate(true);

            LeanTween.delayedCall(1f, () =>
            {
                Singleton<AudioController>.Instance.PlaySound(SoundType.Success);
            });

            var chainsFade = LeanTween.alpha(chainsImage, 0f, 1).setOnComplete(()=>
            {
                Totems.Instance.HideChains(true);
                PlayerPrefs.SetInt("TotemQuestComplete", 1);
                Singleton<AnalyticsController>.Instance.RegisterUnlockTotems();
                chainsObj.SetActive(false);
                ScreenLock.Instance.Deactivate(true);
            }).setDelay(1);

            // With useRecursion off, LeanTween's alpha fades only the chains image and not its
            // children.
            chainsFade.useRecursion = false;
        }
    }
}
