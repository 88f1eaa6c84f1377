/// <summary>
/// Toggle for the magnet booster. Selecting it makes the magnet the controller's active booster;
/// deselecting resets the active booster. Either way, the same value goes to
/// GameManager.DisableChipsForMagnet and to the game window's booster tint. The magnet is available
/// while the player holds at least one. While enabled, the counter follows PlayerData, and the
/// toggle re-syncs when a magnet is used or pause is clicked.
/// </summary>
public class MagnetToggle : BoosterToggle {

    private void OnEnable() {
        UpdateCounter();
        PlayerData.Instance.UpdateMagnetBonusCount += UpdateCounter;
    }

    private void OnDisable() {
        PlayerData.Instance.UpdateMagnetBonusCount -= UpdateCounter;
    }

    protected override bool GetState() {
        return BoostersController.Instance.ActiveBooster == type;
    }

    protected override void SetState(bool value) {
        if (value) {
            BoostersController.Instance.ActiveBooster = type;
        }
        else {
            BoostersController.Instance.ResetBooster();
        }
        GameManager.Instance.DisableChipsForMagnet(value);
        GameWindow.Instance.SetBoosterTintState(value);
    }

    protected override bool IsAvailable() {
        return PlayerData.Instance.MagnetBonusCount > 0;
    }

    protected override void SubscribeForBoosterUse() {
        BoostersController.Instance.OnMagnetUsed += UpdateState;
        BoostersController.Instance.OnPauseClick += UpdateState;
    }

    protected override void UnSubscribeForBoosterUse() {
        BoostersController.Instance.OnMagnetUsed -= UpdateState;
        BoostersController.Instance.OnPauseClick -= UpdateState;
    }

    protected override void UpdateCounter() {
        counterText.text = PlayerData.Instance.MagnetBonusCount.ToString();
    }
}
