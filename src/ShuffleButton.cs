/// <summary>
/// Button for the shuffle booster, available while the player holds at least one shuffle.
/// Activation plays the click sound unless SilentSwitch is set, clears that flag, starts the
/// animation and asks GameManager to shuffle. While enabled, the counter follows PlayerData.
/// </summary>
public class ShuffleButton : BoosterButton {

    private void OnEnable() {
        UpdateCounter();
        PlayerData.Instance.UpdateShuffleBonusCount += UpdateCounter;
    }

    private void OnDisable() {
        PlayerData.Instance.UpdateShuffleBonusCount -= UpdateCounter;
    }

    protected override bool IsAvailable() {
        return PlayerData.Instance.ShuffleBonusCount > 0;
    }

    protected override void Activate() {
        if (!SilentSwitch) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        }
        SilentSwitch = false;
        SetAnimating(true);
        GameManager.Instance.StartShuffle();
    }

    protected override void UpdateCounter() {
        counterText.text = PlayerData.Instance.ShuffleBonusCount.ToString();
    }
}
