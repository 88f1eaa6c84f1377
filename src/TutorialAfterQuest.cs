/*
 * Popup that stores a close callback and plays a sound on show; the back button plays the closing
 * clip and, 0.3 s later, runs the callback and hides the popup.
 */
using System;
using UnityEngine;

public class TutorialAfterQuest : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    private Action onEnd;

    public void Show(Action onClose)
    {
        onEnd = onClose;
        gameObject.SetActive(true);

        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
    }

    public void OnBackClick()
    {
        animator.Play("TutOpenMap_Out");
        LeanTween.delayedCall(0.3f, () =>
        {
            if (onEnd != null)
            {
                onEnd();
            }
            gameObject.SetActive(false);
        });
    }
}
