/*
 * Tutorial for spiked chips. 0.2 seconds after showing, it asks GameManager for a spiked chip and,
 * if one exists, activates its spikes and effect. Hiding turns that effect off again.
 */
using UnityEngine;

public class TutorialSpikes : TutorialChipContent {
    private ChipBehavior spikedChip;

    protected override void ShowCustom() {
        LeanTween.delayedCall(0.2f, FindAndSelectSpikedChip);
    }

    private void FindAndSelectSpikedChip() {
        spikedChip = GameManager.Instance.FindSpikedChipForTutorial();
        if(spikedChip == null) {
            return;
        }
        spikedChip.SetSpikesActive();
        spikedChip.SetEffectState(true);
    }

    protected override void HideCustom() {
        if (spikedChip != null) {
            spikedChip.SetEffectState(false);
        }
    }
}
