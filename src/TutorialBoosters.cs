/*
 * Walks the player through four boosters in turn: reverse, hammer, magnet, then shuffle. animStep
 * starts at 1, so the first clear closes the intro clip, refills the tray and after 1.4 s shows
 * the reverse tap hint. Clicking a booster closes the current hint clip, and each use event from
 * BoostersController moves NextStep on to the next booster's hint.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TutorialBoosters : TutorialBase
{
    [SerializeField]
    private GameObject tapReverse;
    [SerializeField]
    private GameObject tapHammer;
    [SerializeField]
    private GameObject tapMagnet;
    [SerializeField]
    private GameObject tapShuffle;

    private void OnEnable()
    {
        GameWindow.Instance.EnableBoostersPanel(true);
        tutorStep = 0;
        // An odd value marks a clip as open, so base.ClearAll will play the closing one.
        animStep = 1;
        ClearTaps();
        BoostersController.Instance.OnUserClick += OnBoosterClick;
        BoostersController.Instance.OnReverseUsed += NextStep;
        BoostersController.Instance.OnHammerUsedTutorial += NextStep;
        BoostersController.Instance.OnMagnetUsedTutorial += NextStep;
        BoostersController.Instance.OnShuffleUsed += NextStep;
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
        ScreenLock.Instance.Deactivate();
    }

    /// <summary>
    /// Removes the same handlers OnEnable added, so enabling again does not subscribe them twice.
    /// </summary>
    private void OnDisable()
    {
        BoostersController.Instance.OnUserClick -= OnBoosterClick;
        BoostersController.Instance.OnReverseUsed -= NextStep;
        BoostersController.Instance.OnHammerUsedTutorial -= NextStep;
        BoostersController.Instance.OnMagnetUsedTutorial -= NextStep;
        BoostersController.Instance.OnShuffleUsed -= NextStep;
    }

    /// <summary>
    /// Hides every tap hint at once, whichever booster was clicked.
    /// </summary>
    private void OnBoosterClick()
    {
        base.ClearAll();
        ClearTaps();
    }
        
    /// <summary>
    /// Before step 1, the clear that closes the intro clip refills the tray to start the booster
    /// steps. After the four boosters (tutorStep reaches 5), it records completion and hides.
    /// </summary>
    protected override void ClearAll()
    {
        if (tutorStep < 1 && animStep % 2 == 1)
        {
            base.ClearAll();
            FillTray();
            return;
        }

        if (tutorStep >= 5)
        {
            base.ClearAll();
            PlayerPrefs.SetInt("TutorialType" + type, 1);
            Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Boosters");
            LeanTween.delayedCall(0.3f, Hide);
        }
    }

    public void ClearTaps()
    {
        tapReverse.SetActive(false);
        tapHammer.SetActive(false);
        tapMagnet.SetActive(false);
        tapShuffle.SetActive(false);
    }

    /// <summary>
    /// The call after the shuffle use matches no case but still plays a clip and raises tutorStep
    /// to 5, which lets the next clear record completion and hide.
    /// </summary>
    protected override void NextStep()
    {
        switch (tutorStep)
        {
            case 0:
                StepReverse();
                break;
            case 1:
                StepHammer();
                break;
            case 2:
                StepMagnet();
                break;
            case 3:
                StepShuffle();
                break;
        }
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
        PlayAnim();
        tutorStep++;

    }

    /// <summary>
    /// The screen stays locked while GameManager's tutorial coroutine adds chips; the delayed
    /// NextStep then opens the reverse step.
    /// </summary>
    private void FillTray()
    {
        ScreenLock.Instance.Activate(true);
        StartCoroutine(GameManager.Instance.AddChipsToTrayForTutorial());
        LeanTween.delayedCall(1.4f, () =>
        {
            ScreenLock.Instance.Deactivate(true);
            NextStep();
        });
    }

    private void StepReverse()
    {
        tapReverse.SetActive(true);
        BoostersController.Instance.SetBoosterTutorial(BoosterType.Reverse);
    }

    private void StepHammer()
    {
        tapHammer.SetActive(true);
        BoostersController.Instance.SetBoosterTutorial(BoosterType.Hammer);
    }

    private void StepMagnet()
    {
        tapMagnet.SetActive(true);
        BoostersController.Instance.SetBoosterTutorial(BoosterType.Magnet);
    }

    private void StepShuffle()
    {
        tapShuffle.SetActive(true);
        BoostersController.Instance.SetBoosterTutorial(BoosterType.Shuffle);
    }
}
