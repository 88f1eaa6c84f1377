/*
 * Tracks one quest-chain lock for a level: locked until the level is completed, then unlocked with
 * or without its break animation played, which GameData remembers per level.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestChainsLock : MonoBehaviour
{
    [SerializeField] private GameObject SealAppearBurst;
    [SerializeField] private GameObject SealAppearBurst2;
    [SerializeField] private Image LockImage;
    private LevelDW levelDW;

    public QuestChainsLockState State { get; private set; }

    /// <summary>
    /// Must be called before LockClicked or PlayUnlockAnimation, which use the stored level.
    /// </summary>
    public void SetLevelDW(LevelDW levelDW)
    {
        this.levelDW = levelDW;
        
        if (levelDW.IsCompleted)
        {
            if (GameData.Instance.IsQuestChainsLockAnimationPlayed(levelDW.LevelId))
            {
                this.State = QuestChainsLockState.UnlockedAndAnimated;
            }
            else
            {
                this.State = QuestChainsLockState.UnlockedNotAnimated;
            }
        }
        else
        {
            this.State = QuestChainsLockState.Locked;
        }
    }

    public void LockClicked()
    {
        QuestChainsWindow.Instance.LockClicked(this.levelDW);
    }
    
    /// <summary>
    /// Blocks input through ScreenLock for one second while the bursts play. The flag is persisted
    /// first, so the animation never replays, and the lock object is then hidden.
    /// </summary>
    public void PlayUnlockAnimation()
    {
        Singleton<ScreenLock>.Instance.Activate();
        SealAppearBurst.SetActive(true);
        SealAppearBurst2.SetActive(true);
        LockImage.enabled = false;
        Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak);
        GameData.Instance.SetQuestChainsLockAnimationPlayed(levelDW.LevelId);
        this.State = QuestChainsLockState.UnlockedAndAnimated;
        LeanTween.delayedCall(1.0f, () =>
        {
            Singleton<ScreenLock>.Instance.Deactivate();
            gameObject.SetActive(false);
        });
    }
}
