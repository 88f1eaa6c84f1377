/*
 * Single-step tutorial. Enabling plays the first, screen-locking clip at once. The first clear
 * plays the closing clip, hides after 0.3 s, stores completion in PlayerPrefs and logs an
 * analytics event chosen by type.
 */
using UnityEngine;

public class TutorialChipContent : TutorialBase
{
    /// <summary>
    /// Any clear completes these single-step tutorials; later clears before the hide are ignored.
    /// </summary>
    protected override void ClearAll()
    {
        TutorialController.Instance.OnRemoveAll -= ClearAll;
        base.ClearAll();
        LeanTween.delayedCall(0.3f, Hide);
        PlayerPrefs.SetInt("TutorialType" + type, 1);
        // Types with no case here still save completion but log no event.
        switch (type)
        {
            case TutorialType.Chains:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Chains");
                break;
            case TutorialType.Countdown:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Countdown");
                break;
            case TutorialType.Linked:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Linked");
                break;
            case TutorialType.Spikes:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Spikes");
                break;
            case TutorialType.TrayBlock:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("TrayBlock");
                break;
            case TutorialType.Cracks:
                Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Cracks");
                break;
        }

    }

    /// <summary>
    /// Runs on every enable, so showing again restarts from clip 0.
    /// </summary>
    private void OnEnable()
    {
        tutorStep = 0;
        animStep = 0;
        NextStep();
    }

    protected override void NextStep()
    {
        // Only the first call plays a clip; later calls return at once.
        if (tutorStep > 0)
            return;
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
        PlayAnim();
        tutorStep++;
    }
}
