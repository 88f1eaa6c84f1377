/*
 * Shows one chest in a scrolling list and plays its unlocking. SetChest must be called before
 * Start, because Start reads the chest's state through JustFound. A chest at Found or above is
 * unlocked: below ShownInLevels it is animated with the screen locked, otherwise it is simply
 * shown open. OnOpen registers AfterAnim as the opening animation's end handler, and AfterAnim
 * marks the chest Received, unlocks the screen and opens the chest info popup.
 */
using UnityEngine.UI;
using UnityEngine;

public class ChestElement : ScrollElement
{

    [SerializeField]
    private GameObject closedChest;
    [SerializeField]
    private GameObject openChest;
    [SerializeField]
    private GameObject openChestContent;
    [SerializeField]
    private GameObject openAnimation;

    private Chest _chest;

    public void Start()
    {
        if (JustFound())
        {
            UnlockChest();
        }
    }

    public void SetChest(Chest chest)
    {
        _chest = chest;
    }

    protected override void OnClick()
    {
        _chest.State = AddContentState.Received;
    }

    /// <summary>
    /// Relies on the enum order: states at or above Found count as found.
    /// </summary>
    protected override bool JustFound()
    {
        return _chest.State >= AddContentState.Found;
    }

    private void UnlockChest()
    {
        // States below ShownInLevels play the opening after 0.8 s with input locked; others just
        // show the chest open.
        if (_chest.State < AddContentState.ShownInLevels)
        {
            ScreenLock.Instance.Activate(false);
            // Invoke finds the method by its name string, so renaming OnOpen stops the delayed
            // opening.
            Invoke("OnOpen", 0.8f);
        }
        else
        {
            SetInteractable();
        }
    }

    public void SetInteractable()
    {
        interactable = true;
        closedChest.SetActive(false);
        openChest.SetActive(true);
    }

    public void SetReceived()
    {
        openChestContent.SetActive(false);
    }

    protected override void OnOpen()
    {
        openAnimation.GetComponent<AnimationCustomEnd>().SetHandler(AfterAnim);
        openAnimation.SetActive(true);
        Singleton<AudioController>.Instance.PlaySound(SoundType.Success);
        SetInteractable();

        // The content is hidden three seconds after opening, on a timer separate from the
        // animation's end.
        Invoke("SetReceived", 3);
    }

    private void AfterAnim()
    {
        // Runs only when the opening animation ends, so the lock taken in UnlockChest stays on
        // until then.
        _chest.State = AddContentState.Received;
        ScreenLock.Instance.Deactivate();
        LevelsWindow.Instance.advancedInfoPopup.ShowForChest(_chest.Id);

        openAnimation.SetActive(false);
    }

}
