/*
 * Shared base for tutorial overlays whose animator clips are named animName plus a running
 * animStep counter, with even steps opening a clip and odd steps closing it. Show locks input,
 * disables pause and subscribes ClearAll to the controller's clear broadcast; Hide reverses that
 * and starts the game countdown.
 */
using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{
    [SerializeField]
    protected Animator animator;
    [SerializeField]
    protected TutorialType type;
    [SerializeField]
    protected string animName;

	protected int tutorStep;
    protected int animStep;

    protected abstract void NextStep();
    
    protected virtual void ClearAll()
    {
        if (animStep % 2 == 1)
        {
            PlayAnim();
        }
    }

    /// <summary>
    /// Opening clips lock the screen for 0.6 s; e.g. animStep 2 plays animName2 under the lock,
    /// then animStep becomes 3.
    /// </summary>
    protected void PlayAnim()
    {
        if (animStep % 2 == 0)
        {
            ScreenLock.Instance.Activate(true);
            LeanTween.delayedCall(0.6f, () =>
            {
                ScreenLock.Instance.Deactivate(true);
            });
        }
        animator.Play(animName + animStep);
        animStep++;
    }

    public void Show()
    {
        ScreenLock.Instance.Activate(false);
        gameObject.SetActive(true);
        ShowCustom();
        TutorialController.Instance.SetPauseButtonEnabled(false);
        TutorialController.Instance.OnRemoveAll += ClearAll;
    }

    protected virtual void ShowCustom()
    { }

    public void Hide()
    {
        HideCustom();
        gameObject.SetActive(false);
        TutorialController.Instance.SetPauseButtonEnabled(true);
        TutorialController.Instance.StartCountdown();
        TutorialController.Instance.OnRemoveAll -= ClearAll;
    }

    protected virtual void HideCustom()
    { }

    public bool Active()
    {
        return gameObject.activeSelf;
    }
}
