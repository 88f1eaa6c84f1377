/// <summary>
/// Toggle for the hammer booster. Selecting it makes the hammer the controller's active booster;
/// deselecting resets the active booster. Either way, GameManager.DisableChipsForHammer receives
/// the same value. The hammer is available while the player holds at least one. While enabled, the
/// counter text follows PlayerData, and the toggle re-syncs when a hammer is used or pause is
/// clicked.
/// </summary>
public class HammerToggle : BoosterToggle {

    private void OnEnable() {
        UpdateCounter();
        PlayerData.Instance.UpdateHammerBonusCount += UpdateCounter;
    }

    private void OnDisable() {
        PlayerData.Instance.UpdateHammerBonusCount -= UpdateCounter;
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
        GameManager.Instance.DisableChipsForHammer(value);
    }

    protected override bool IsAvailable() {
        return PlayerData.Instance.HammerBonusCount > 0;
    }

    protected override void SubscribeForBoosterUse() {
        BoostersController.Instance.OnHammerUsed += UpdateState;
        BoostersController.Instance.OnPauseClick += UpdateState;
    }

    protected override void UnSubscribeForBoosterUse() {
        BoostersController.Instance.OnHammerUsed -= UpdateState;
        BoostersController.Instance.OnPauseClick -= UpdateState;
    }

    protected override void UpdateCounter() {
        counterText.text = PlayerData.Instance.HammerBonusCount.ToString();
    }
}
