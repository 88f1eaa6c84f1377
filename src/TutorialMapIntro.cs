/*
 * Step 1 prepares the map window for the tutorial and locks input; after step 3's animation the
 * blocker is lifted while the pieces animation plays.
 */
using UnityEngine;

public class TutorialMapIntro : TutorialBase
{
    [SerializeField]
    private GameObject CircleIndicator;

    [SerializeField]
    private GameObject StartMapPiece;

    [SerializeField]
    private GameObject PartialBlocker;

    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();

        if (CurrentTutorialStep == 1)
        {
            MapWindow.Instance.PrepareMapIntroTutorial();
            EnableLockAndBlocker();
        }
    }

    protected override void OnAfterStepAnimation()
    {
        if (CurrentTutorialStep == 3)
        {
            DisableBlocker();

            MapWindow.Instance.TutorialPiecesAnimation(delegate ()
            {
                // The indicator goes 0.15 units right of the start piece, e.g. a piece at (2, 1,
                // 0) puts it at (2.15, 1, 0); NextStep runs only once MapWindow invokes this
                // delegate.
                CircleIndicator.transform.position = (StartMapPiece.transform.position + new Vector3(0.15f, 0f));
                CircleIndicator.SetActive(true);
                PartialBlocker.SetActive(true);
                NextStep();
            });
        }
    }

    public void MapPieceClicked()
    {
        NextStep();
    }
}
