/// <summary>
/// Toggle button that reads sound state through GetOn(false) and switches it with OnOffSound.
/// </summary>
public class SoundButton : ToggleButton {
    public override bool GetState() {
        return Singleton<AudioController>.Instance.GetOn(false);        
    }

    protected override void SetState(bool value) {
        Singleton<AudioController>.Instance.OnOffSound(value);
    }
}
