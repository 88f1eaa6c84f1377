/*
 * During step 1, finds the spiked chip from the game manager, sets its spikes active and makes it
 * glow, and step 2 turns the glow off. When no spiked chip is found, nothing is done to any chip.
 */
using DataAccess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialGameSpikes : TutorialGameSingleCloudBase
{
    private ChipBehavior spikedChip;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            StartSpikedChipGlow();
        }
        else if (CurrentTutorialStep == 2)
        {
            StopSpikedChipGlow();
        }
    }

    private void StartSpikedChipGlow()
    {
        spikedChip = GameManager.Instance.FindSpikedChipForTutorial();

        if(spikedChip == null) {
            return;
        }

        spikedChip.SetSpikesActive();

        spikedChip.SetEffectState(true);
    }

    private void StopSpikedChipGlow()
    {
        if (spikedChip != null)
        {
            spikedChip.SetEffectState(false);
        }
    }
}
