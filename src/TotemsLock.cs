/*
 * Represents one lock on the totem chains, tied to a level of the totem episode. Clicking it
 * starts that level when the player has lives, or opens the lives purchase panel. Anim plays the
 * breaking effect and hides the lock when that effect ends.
 */
using UnityEngine;
using UnityEngine.UI;


public class TotemsLock : MonoBehaviour
{
    [SerializeField]
    private int levelNum;
    [SerializeField]
    private Image lockImage;
    [SerializeField]
    private GameObject anim;
    [SerializeField]
    private AnimationCustomEnd animEnd;

    public int LevelNum { get { return levelNum; } }

    public void OnClick()
    {
        if (LivesController.Instance.LivesCount > 0)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);
            // Flags the level as started from the totems so TotemsChains can later animate this
            // lock.
            GameStateManager.Instance.isTotemEpisode = true;
            GameStateManager.Instance.SelectedLevel = levelNum;
            MapWindow.Instance.ShowStartLevelPopup();
        }
        else
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked, false);
            MapWindow.Instance._livesBuyPanel.Show();
        }
    }


    public void Hide()
    {
        ScreenLock.Instance.Deactivate();
        gameObject.SetActive(false);
    }

    public void Anim()
    {
        // Locks the screen during the break effect. Hide, set here as the end handler, releases
        // it.
        ScreenLock.Instance.Activate(false);
        Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak, false);
        anim.SetActive(true);
        lockImage.enabled = false;
        animEnd.SetHandler(Hide);
    }
}
