/*
 * Base for one-shot booster buttons. A click runs the subclass's Activate when the booster is
 * available; otherwise it plays the blocked sound and opens the buy popup. While it animates, the
 * anim object replaces the main image until the anim's end handler switches them back.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BoosterButton : BoosterSelector {
    public Button button;
    protected abstract void Activate();

    private void Start() {
        button.onClick.AddListener(OnClick);
        anim.GetComponent<AnimationCustomEnd>().SetHandler(StopAnim);
        SetAnimating(false);
    }

    private void OnClick() {
        // Clicks do nothing while the selector is disabled or chips are still moving.
        if (!Enabled || GameManager.Instance.HasMovingChips) {
            return;
        }

        if (IsAvailable()) {
            Activate();
            BoostersController.Instance.CallOnUserClick();
        }
        else {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
            GameWindow.Instance.OpenBoostersBuyPopup(type);
        }
    }

    private void StopAnim() {
        SetAnimating(false);
    }

    protected void SetAnimating(bool value) {
        anim.SetActive(value);
        mainImage.enabled = !value;
    }
}
