/// <summary>
/// Toggle button that reads music state through GetOn(true) and switches music with OnOffMusic.
/// </summary>
public class MusicButton : ToggleButton {
    public override bool GetState() {
        return Singleton<AudioController>.Instance.GetOn(true);
    }

    protected override void SetState(bool value) {
        Singleton<AudioController>.Instance.OnOffMusic(value);
    }
}
