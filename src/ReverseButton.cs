/// <summary>
/// Button for the reverse booster, available while the player holds at least one reverse.
/// Activation asks GameManager to reverse. If it accepts, the click sound plays unless SilentSwitch
/// is set, the flag is cleared and the animation starts; otherwise the blocked sound plays. While
/// enabled, the counter follows PlayerData.
/// </summary>
public class ReverseButton : BoosterButton {

    private void OnEnable() {
        UpdateCounter();
        PlayerData.Instance.UpdateReverseBonusCount += UpdateCounter;
    }

    private void OnDisable() {
        PlayerData.Instance.UpdateReverseBonusCount -= UpdateCounter;
    }

    protected override bool IsAvailable() {
        return PlayerData.Instance.ReverseBonusCount > 0;
    }

    protected override void Activate() {
        if (GameManager.Instance.OnReverse()) {
            if(!SilentSwitch) {
                Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
            }
            SilentSwitch = false;
            SetAnimating(true);
        }
        else {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
        }
    }

    protected override void UpdateCounter() {
        counterText.text = PlayerData.Instance.ReverseBonusCount.ToString();
    }
}
