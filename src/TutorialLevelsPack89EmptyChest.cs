/// <summary>
/// Step 1 locks input behind the blocker; step 2 removes the blocker and has LevelsWindow open the
/// map window.
/// </summary>
public class TutorialLevelsPack89EmptyChest : TutorialLevelsBase
{
    protected override void OnBeforeStepAnimation()
    {
        base.OnBeforeStepAnimation();
        if (CurrentTutorialStep == 1)
        {
            EnableLockAndBlocker();
        }
        else if (CurrentTutorialStep == 2)
        {
            DisableBlocker();
            LevelsWindow.Instance.OpenMapWindow();
        }
    }
}
