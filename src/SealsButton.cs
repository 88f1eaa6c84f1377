/*
 * Notebook button that opens the Seals scene. It stays hidden until seals are unlocked and shows
 * the opened sprite while new seals are waiting. A click plays a short pulse under a screen lock,
 * then loads the scene additively. NewSealAnimation drives AppearOnStartAnimation, AnimateNewSeal,
 * DisableButton and EnableButton around a seal's flight.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SealsButton : MonoBehaviour
{
    [SerializeField]
    private Image ButtonImage;

    [SerializeField]
    private Button Button;

    [SerializeField]
    private Sprite OpenedSprite;

    [SerializeField]
    private Sprite ClosedSprite;

    public const float AnimationOnClickScaleTime = 0.1f;

    public void UpdateState()
    {
        if (!GameData.Instance.SealsUnlocked)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // SealsWindow clears NewSealsReceived in its Awake, so the next UpdateState shows the
        // closed sprite.
        ButtonImage.sprite = GameData.Instance.NewSealsReceived ? OpenedSprite : ClosedSprite;
    }

    public void SetNotebookClosed()
    {
        ButtonImage.sprite = ClosedSprite;
    }
    
    public void SetNotebookOpened()
    {
        ButtonImage.sprite = OpenedSprite;
    }

    public void OnClick()
    {
        if (Singleton<WindowManager>.Instance.CurrentScene == SceneType.Map)
        {
            MapWindow.Instance.NotifySealsButtonClicked();
        }

        Singleton<ScreenLock>.Instance.Activate(false);
        // setLoopPingPong(1) shrinks the button to 97% and back once. The scene load waits for
        // completion, so the input lock covers the whole pulse.
        LeanTween.scale(gameObject, gameObject.transform.localScale * 0.97f, AnimationOnClickScaleTime).setLoopPingPong(1).setOnComplete(() =>
        {
            Singleton<ScreenLock>.Instance.Deactivate();
            Singleton<WindowManager>.Instance.LoadSceneWithFadeAdditive(SceneType.Seals);
        });
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
    }

    public void AppearOnStartAnimation()
    {
        // Only a hidden button gets the closed sprite; an already visible one keeps its current
        // sprite.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            SetNotebookClosed();
        }
    }

    public void AnimateNewSeal()
    {
        // Pulses to 110% and back, then switches to the opened sprite.
        LeanTween.scale(gameObject, gameObject.transform.localScale * 1.1f, AnimationOnClickScaleTime).setLoopPingPong(1).setOnComplete(SetNotebookOpened);
    }

    /// <summary>
    /// Turns off both the Button component and the image's raycast, so clicks neither fire nor are
    /// caught by the image.
    /// </summary>
    public void DisableButton()
    {
        Button.enabled = false;
        ButtonImage.raycastTarget = false;
    }

    public void EnableButton()
    {
        Button.enabled = true;
        ButtonImage.raycastTarget = true;
    }
}
