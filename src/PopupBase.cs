/*
 * Base for sliding popups. Appear records the window it was opened from, puts the background and
 * optional girls panel at an off-screen Y, activates the object, and tweens both to Y 0 while
 * fading the tint in. Disappear reverses this and deactivates the object when the tint fade ends.
 * ScreenLock is activated at the start of each animation and released in its completion callback.
 * Subclasses hook in through the activate, after-appear and deactivate callbacks, and their
 * OnEnable and OnDisable run from the SetActive calls made here.
 */
using System;
using System.Collections;
using Bravinor;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupBase : MonoBehaviour
{
    [SerializeField]
    private RectTransform tint;

    [SerializeField]
    protected RectTransform background;

    [SerializeField]
    protected RectTransform girls;

    /// <summary>
    /// Each is replaced on every Appear or Disappear call.
    /// </summary>
    private Action onActivate;
    private Action afterAppear;
    private Action onDeactivate;

    /// <summary>
    /// Appear and disappear durations, in seconds.
    /// </summary>
    private const float ANM_TM_S = 0.4f;
    private const float ANM_TM_E = 0.25f;

    private float INIT_Y = -800;

    protected WindowName callerWindowName;

    private void Awake()
    {
        // Scales the off-screen offset by the screen ratio. For example, a ratio of 1.25 gives
        // -640.
        INIT_Y /= WindowManager.Instance.ScreenRatio;
    }

    protected void Appear(Action onActivateIn = null, Action afterAppearIn = null, bool silent = false)
    {
        // A second call while visible leaves the stored callbacks and the caller window unchanged.
        if (gameObject.activeSelf)
        {
            return;
        }

        onActivate = onActivateIn;
        afterAppear = afterAppearIn;
        // Read before activation, so a subclass OnEnable that sets its own window has not run yet.
        callerWindowName = WindowManager.Instance.GetCurrentWindow();

        // If the panel is not already at the off-screen Y, zero-length tweens snap it there first,
        // and the animation starts from their completion callback.
        if (background.anchoredPosition.y > INIT_Y)
        {
            SetInitialPosition(silent);
        }
        else
        {
            AnimAppear(silent);
        }
    }

    private void AnimAppear(bool silent)
    {
        ScreenLock.Instance.Activate(false);
        gameObject.SetActive(true);

        // Runs after SetActive(true) so the callback can start coroutines on this object.
        if (onActivate != null)
        {
            onActivate();
        }

        if (!silent)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        }

        StartCoroutine(AnimAppearCoroutine());
    }

    private IEnumerator AnimAppearCoroutine()
    {
        yield return new WaitForEndOfFrame();
        LeanTween.moveY(background, 0, ANM_TM_S).setEase(LeanTweenType.easeOutCirc);
        if(girls != null)
        {
            LeanTween.moveY(girls, 0, ANM_TM_S).setEase(LeanTweenType.easeOutCirc);
        }
        LeanTween.alpha(tint, 0.65f, ANM_TM_S).setRecursive(false).setOnComplete(()=>
        {
            if (afterAppear != null)
            {
                afterAppear();
            }

            ScreenLock.Instance.Deactivate();
        });
    }

    protected void Disappear(Action onDeactivateIn = null)
    {
        WindowManager.Instance.SetCurrentWindow(callerWindowName);
        onDeactivate = onDeactivateIn;
        ScreenLock.Instance.Activate(false);

        LeanTween.moveY(background, INIT_Y, ANM_TM_E).setEase(LeanTweenType.easeInCirc);
        if(girls != null)
        {
            LeanTween.moveY(girls, INIT_Y, ANM_TM_E).setEase(LeanTweenType.easeInCirc);
        }
        LeanTween.alpha(tint, 0f, ANM_TM_E).setRecursive(false).setOnComplete(()=>
        {
            if (onDeactivate != null)
            {
                onDeactivate();
            }
        
            ScreenLock.Instance.Deactivate();
            // Deactivating here triggers the subclass OnDisable handlers.
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Reaches the same end state as Disappear through zero-length tweens, but leaves ScreenLock
    /// untouched and runs no deactivate callback.
    /// </summary>
    protected void DisappearImmediate() {
    
    WindowManager.Instance.SetCurrentWindow(callerWindowName);

    LeanTween.moveY(background, INIT_Y, 0f);
        if(girls != null)
        {
            LeanTween.moveY(girls, INIT_Y, 0f);
        }
        LeanTween.alpha(tint, 0f, 0f).setRecursive(false).setOnComplete(()=>
                {
                    gameObject.SetActive(false);
                }
        );
}

	private void SetInitialPosition(bool silent)
	{
        LeanTween.moveY(background, INIT_Y, 0f);
        if(girls != null)
        {
            LeanTween.moveY(girls, INIT_Y, 0f);
        }
        LeanTween.alpha(tint, 0f, 0f).setRecursive(false).setOnComplete(()=>
        {
            AnimAppear(silent);
        });
	}
}
