/*
 * Base for settings toggles. Start copies the current setting into the Toggle, and every later
 * change writes it back through SetState and plays a click sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ToggleButton : MonoBehaviour, IEventSystemHandler {
    public Toggle toggle;
    
    public abstract bool GetState();
    protected abstract void SetState(bool value);

    private void Start() {
        toggle.isOn = GetState();
        // The listener is added after the initial sync, so that first write does not call
        // SetState.
        toggle.onValueChanged.AddListener(
            (value) => {
                SetState(value);
                Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false, this is SoundButton);
            }
        );
    }
}
