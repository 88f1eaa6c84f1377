/*
 * Plays the reveal of a newly received seal. StartAnimation resets every piece, starts a scale
 * tween and sets IsShaking; Update then jitters the box each frame until ShakeTime has passed and
 * calls OpenBox. OpenBox slides the box halves apart, and 0.3 s later AppearSeal shows the seal
 * and enables the full-screen button one second after that. A tap flies the seal to the seals
 * button while a canvas group fades. ReceiveSeal then hides the seal, re-enables the seals button
 * and runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewSealAnimation : MonoBehaviour
{
    /// <summary>
    /// Used both as the scale tween length in StartAnimation and as the threshold in Update, so the
    /// box reaches full scale as it opens.
    /// </summary>
    private const float ShakeTime = 1.5f;
    private const float OpenBoxTime = 0.8f;
    private const float SealDelayTime = 1f;
    private const float MoveSealTime = 1f;
    /// <summary>
    /// Radius, in local units, of the random offset applied to the box on each shaking frame.
    /// </summary>
    private const float ShakeAmplitude = 10f;
    private const float ShakeStartScale = 0.6f;
    private const float ShakeFinalScale = 1f;
    private const float SealFinalScale = 0.5f;

    [SerializeField]
    private CanvasGroup BackgroundCG;

    [SerializeField]
    private CanvasGroup BoxCG;

    [SerializeField]
    private RectTransform SealBoxContainer;

    [SerializeField]
    private RectTransform SealBox;

    [SerializeField]
    private RectTransform SealBoxTop;

    [SerializeField]
    private GameObject BoxOpenBurst;

    [SerializeField]
    private GameObject SealAppearBurst;

    [SerializeField]
    private GameObject SealAppearBurst2;

    [SerializeField]
    private RectTransform Seal;

    [SerializeField]
    private Image SealImage;

    [SerializeField]
    private GameObject SealTrail;

    [SerializeField]
    private Button ScreenButton;

    [SerializeField]
    private RectTransform SealsButtonTransform;

    [SerializeField]
    private SealsButton SealsButton;

    [SerializeField]
    private TutorialLevelsPack1FirstSeal tutorialLevelsPack1FirstSeal;

    [SerializeField]
    private List<Sprite> sealSprites;

    /// <summary>
    /// Stays -1 until StartAnimation sets it. It is later passed to LevelsWindow once the seal has
    /// appeared.
    /// </summary>
    private int sealId = -1;

    /// <summary>
    /// Optional. It is invoked once, at the end of ReceiveSeal, on both the tutorial and
    /// non-tutorial paths.
    /// </summary>
    private Action FinishCallback;

    /// <summary>
    /// Update reads this flag and the time below. ResetAnimation clears both, and Update stops
    /// itself after ShakeTime.
    /// </summary>
    private bool IsShaking;
    private float actualShakeTime;

    /// <summary>
    /// An unassigned tutorial reference counts as no tutorial, so the animation also runs in scenes
    /// without one.
    /// </summary>
    private bool IsTutorialActive => tutorialLevelsPack1FirstSeal != null && tutorialLevelsPack1FirstSeal.IsTutorialActive;

    /// <summary>
    /// sealId is 1-based: seal 1 uses sealSprites[0], and 0 or an id beyond the list count throws.
    /// ResetAnimation runs before activation, so the shake starts centred at scale 0.6 and the
    /// seals button is disabled.
    /// </summary>
    public void StartAnimation(int sealId, Action callback = null)
    {
        this.sealId = sealId;
        SealImage.sprite = sealSprites[sealId - 1];
        FinishCallback = callback;
        ResetAnimation();
        gameObject.SetActive(true);
        IsShaking = true;
        Singleton<AudioController>.Instance.FadeInMusic();
        Singleton<AudioController>.Instance.PlaySound(SoundType.OpenSealBox);
        // Grows the box from 0.6 to 1 over the same 1.5 s that Update spends shaking it.
        LeanTween.scale(SealBoxContainer, new Vector3(ShakeFinalScale, ShakeFinalScale, ShakeFinalScale), ShakeTime);
        // Makes sure the seals button, which is the flight target, is visible before the seal
        // moves to it.
        SealsButton.AppearOnStartAnimation();
    }

    private void OpenBox()
    {
        // Clears the last random shake offset so the box opens from the centre.
        SealBoxContainer.localPosition = Vector3.zero;
        BoxOpenBurst.SetActive(true);
        LeanTween.move(SealBox, new Vector3(0, -150, 0), OpenBoxTime).setEase(LeanTweenType.easeOutCubic);
        LeanTween.move(SealBoxTop, new Vector3(0, 100, 0), OpenBoxTime).setEase(LeanTweenType.easeOutCubic);
        // The seal shows up 0.3 s into the 0.8 s opening tween, while the halves are still moving.
        LeanTween.delayedCall(0.3f, AppearSeal);
    }

    private void AppearSeal()
    {
        SealAppearBurst.SetActive(true);
        SealAppearBurst2.SetActive(true);
        Seal.gameObject.SetActive(true);
        // ScreenButton stays disabled from ResetAnimation until this delay ends, so a tap cannot
        // collect the seal earlier.
        LeanTween.delayedCall(SealDelayTime, () =>
        {
            ScreenButton.enabled = true;
            // Only the Levels scene is notified, through LevelsWindow.Instance.
            if (Singleton<WindowManager>.Instance.CurrentScene == SceneType.Levels)
            {
                LevelsWindow.Instance.NotifySealBoxOpened(sealId);
            }
        });
    }

    public void OnScreenClick()
    {
        // Disabling the button first stops a second tap from starting a second flight. The
        // tutorial is advanced here and again in ReceiveSeal.
        ScreenButton.enabled = false;
        MoveSeal();
        Singleton<AudioController>.Instance.PlaySound(SoundType.GemTap);

        if (IsTutorialActive)
        {
            tutorialLevelsPack1FirstSeal.NextStep();
        }
    }

    private void MoveSeal()
    {
        SealTrail.SetActive(true);
        // The seals button's localPosition is used as the seal's target local position.
        // ReceiveSeal runs when this move completes.
        LeanTween.move(Seal, SealsButtonTransform.localPosition, MoveSealTime).setOnComplete(ReceiveSeal).setEase(LeanTweenType.easeInQuart);
        LeanTween.scale(Seal, new Vector3(SealFinalScale, SealFinalScale, 1f), MoveSealTime);
        // During the tutorial only BoxCG fades and BackgroundCG stays opaque. Otherwise the whole
        // background fades from 1 to 0.
        var actualCG = IsTutorialActive ? BoxCG : BackgroundCG;
        LeanTween.value(gameObject, value =>
            {
                actualCG.alpha = value;
            }, 1, 0, MoveSealTime
        );
    }

    private void ReceiveSeal()
    {
        Seal.gameObject.SetActive(false);
        SealsButton.AnimateNewSeal();
        Singleton<AudioController>.Instance.PlaySound(SoundType.GemMatchTray);
        Singleton<AudioController>.Instance.FadeOutMusic();

        // In the tutorial the object stays active while the tutorial moves on. Otherwise the
        // animation hides itself.
        if (IsTutorialActive)
        {
            tutorialLevelsPack1FirstSeal.NextStep();
        }
        else
        {
            gameObject.SetActive(false);
        }

        SealsButton.EnableButton();

        // Runs after the seals button is re-enabled.
        FinishCallback?.Invoke();
    }

    private void Update()
    {
        if (!IsShaking)
        {
            return;
        }

        actualShakeTime += Time.deltaTime;

        // Each frame picks a fresh point inside a circle of radius 10 and keeps the current z, so
        // the box jumps rather than drifts.
        var newPos = UnityEngine.Random.insideUnitCircle * ShakeAmplitude;
        SealBoxContainer.localPosition = new Vector3(newPos.x, newPos.y, SealBoxContainer.localPosition.z);
        // Clearing IsShaking here means OpenBox runs once per StartAnimation.
        if (actualShakeTime >= ShakeTime)
        {
            IsShaking = false;
            OpenBox();
        }
    }

    /// <summary>
    /// Puts every animated piece back to its starting pose and turns off the bursts, trail and both
    /// buttons. The seals button stays disabled until ReceiveSeal.
    /// </summary>
    public void ResetAnimation()
    {
        IsShaking = false;

        actualShakeTime = 0f;
        BackgroundCG.alpha = 1f;
        BoxCG.alpha = 1f;
        SealBoxContainer.localPosition = Vector3.zero;
        SealBoxContainer.localScale = new Vector3(ShakeStartScale, ShakeStartScale, 1f);
        // The box starts at y -50 and OpenBox moves it to -150. The lid goes from 0 to 100.
        SealBox.localPosition = new Vector3(0, -50, 0);
        SealBoxTop.localPosition = new Vector3(0, 0, 0);
        SealAppearBurst.SetActive(false);
        SealAppearBurst2.SetActive(false);
        BoxOpenBurst.SetActive(false);
        Seal.gameObject.SetActive(false);
        Seal.localPosition = Vector3.zero;
        Seal.localScale = Vector3.one;
        SealTrail.SetActive(false);
        SealsButton.DisableButton();
        ScreenButton.enabled = false;
    }
}
