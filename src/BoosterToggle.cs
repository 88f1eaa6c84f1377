/*
 * Base for boosters that stay selected until they are used. The Toggle's value is mirrored into
 * the booster through GetState and SetState, and BoostersController is told of each accepted
 * change. Start first syncs the toggle from the booster and then subscribes to use events, so
 * UpdateState can re-sync it after consumption. OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class BoosterToggle : BoosterSelector, IEventSystemHandler {
    public Toggle toggle;

    #region abstract
    protected abstract bool GetState();
    protected abstract void SetState(bool value);

    protected abstract void SubscribeForBoosterUse();
    protected abstract void UnSubscribeForBoosterUse();
    #endregion

    private void Start() {
        UpdateState();
        SubscribeForBoosterUse();
        // The listener is added after UpdateState, so the initial sync does not run OnClick, but
        // later isOn writes do.
        toggle.onValueChanged.AddListener(OnClick);
    }

    private void OnClick(bool value) {
        // The toggle is set back to the booster's state, so a switch made while it is blocked
        // changes neither.
        if (!Enabled || GameManager.Instance.HasMovingChips) {
            toggle.isOn = GetState();
            return;
        }

        // Switching on with no boosters left is refused: the blocked sound plays, the buy popup
        // opens and the toggle is forced back off.
        if (value && !IsAvailable()) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
            GameWindow.Instance.OpenBoostersBuyPopup(type);
            toggle.isOn = false;
            return;
        }

        // SilentSwitch mutes the click sound for one switch only and is cleared after every
        // accepted change.
        if(!SilentSwitch) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        }
        SilentSwitch = false;
        SetVisualState(value);
        BoostersController.Instance.SetBoosterState(type, value);

        // Only switching on counts as a user click.
        if (value) {
            BoostersController.Instance.CallOnUserClick();
        }
    }

    private void SetVisualState(bool value) {
        SetState(value);
        anim.SetActive(value);
        mainImage.enabled = !value;
    }

    private void OnDestroy() {
        UnSubscribeForBoosterUse();
    }

    protected void UpdateState() {
        toggle.isOn = GetState();
    }
}
