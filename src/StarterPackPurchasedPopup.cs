using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purchase confirmation popup whose skin sprite follows the starter-pack A/B variant.
/// </summary>
public class StarterPackPurchasedPopup : PopupBase
{
    [SerializeField] private Image skinImage;
    [SerializeField] private Sprite skinFlat;
    [SerializeField] private Sprite skinGlass;

    public void Show()
    {
        if (Singleton<ABTestsManager>.Instance.ABTestStarterPacksValue == ABTestsManager.ABTestStarterPacks.Glass)
        {
            skinImage.sprite = skinGlass;
        }
        else
        {
            skinImage.sprite = skinFlat;
        }

        this.Appear();
    }

    /// <summary>
    /// Registers as the current window and listens for the close event. OnDisable removes every
    /// listener on that event, and is skipped when the WindowManager no longer exists.
    /// </summary>
    public void OnEnable()
    {
        Singleton<WindowManager>.Instance.SetCurrentWindow(WindowName.STARTER_PACK_PURCHASED_POPUP);
        Singleton<WindowManager>.Instance.OnStarterPackPurchasedPopupClose.AddListener(this.OnCloseClick);
    }

    public void OnDisable()
    {
        if (Singleton<WindowManager>.Instance != null)
        {
            Singleton<WindowManager>.Instance.OnStarterPackPurchasedPopupClose.RemoveAllListeners();
        }
    }

    public void OnCloseClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        this.Disappear();
    }
}
