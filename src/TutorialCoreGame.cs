/*
 * Base for in-game tutorials. Show locks the screen, enables the object (which runs the subclass
 * OnEnable), disables pause and subscribes ClearAll to RemoveAll; Hide undoes each of these.
 */
using UnityEngine;

public abstract class TutorialCoreGame : TutorialCore {

    [SerializeField]
    protected Animator animator;
    [SerializeField]
    protected string animName;

    protected int tutorStep;
	protected int animStep;

	public void Show()
    {

    	Singleton<ScreenLock>.Instance.Activate(false);
		gameObject.SetActive(true);

		ShowCustom();

		GameWindow.Instance.PauseButtonEnabled = false;

    	TutorialControllerGame.Instance.OnRemoveAll += ClearAll;
    }

    protected virtual void ShowCustom()
    {

    }

	public void Hide()
	{
		HideCustom();

		gameObject.SetActive(false);

		GameWindow.Instance.PauseButtonEnabled = true;

		TutorialControllerGame.Instance.OnRemoveAll -= ClearAll;
	}

	protected virtual void HideCustom()
	{

	}

	protected void FinishTutorial()
	{
		SetTutorialCompleted();

		LeanTween.delayedCall(0.3f, Hide);
	}

	/// <summary>
	/// Plays one more clip only when animStep is odd, which brings the count back to even.
	/// </summary>
	protected virtual void ClearAll()
	{
		if (animStep % 2 == 1)
			PlayAnim();
	}

	protected void PlayAnim()
	{
		// Even steps lock input for 0.6 s around the clip; clip names are animName followed by the
		// step number.
		if (animStep % 2 == 0)
		{
			Singleton<ScreenLock>.Instance.Activate(true);
			LeanTween.delayedCall(0.6f, () => {Singleton<ScreenLock>.Instance.Deactivate(true);});
		}
        animator.Play(animName + animStep);           
        animStep++;
	}
	
	protected abstract void NextStep();
	
}
