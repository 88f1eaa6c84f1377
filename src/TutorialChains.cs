/*
 * After the shared completion, tells the controller to end the chains highlight and stop listening
 * for chip moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialChains : TutorialChipContent
{
    protected override void ClearAll()
    {
        base.ClearAll();
        TutorialController.Instance.CloseChainsTutorial();
    }
}
