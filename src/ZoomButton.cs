/// <summary>
/// Toggle button bound to PlayerData.ZoomActive, read at start and written on each change.
/// </summary>
public class ZoomButton : ToggleButton {
    public override bool GetState() {
        return PlayerData.Instance.ZoomActive;        
    }

    protected override void SetState(bool value) {
        PlayerData.Instance.ZoomActive = value;
    }
}
