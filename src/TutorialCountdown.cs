/*
 * Single-step tutorial that, 0.2 s after showing, asks GameManager for the countdown chips and
 * highlights them, then removes those highlights when hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialCountdown : TutorialChipContent
{
    /// <summary>
    /// Stays empty until the delayed lookup runs, so a hide before then changes no chips.
    /// </summary>
    private List<ChipBehavior> countdownChips = new List<ChipBehavior>();

    protected override void ShowCustom()
    {
        LeanTween.delayedCall(0.2f, FindAndSelectCountdownChips);
    }

    private void FindAndSelectCountdownChips()
    {
        countdownChips = GameManager.Instance.FindCountdownChipsForTutorial();
        foreach (var chip in countdownChips)
        {
            chip.SetEffectState(true);
        }
    }

    protected override void HideCustom()
    {
        foreach (var chip in countdownChips)
        {
            chip.SetEffectState(false);
        }
    }
}
