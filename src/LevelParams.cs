/// <summary>
/// Holds level generation settings: a difficulty that defaults to 1 and per-trait counts that
/// default to 0. LevelGenerator reads these to place coins, clocks, bombs, links, chains, spikes,
/// chameleons and move counters.
/// </summary>
public class LevelParams {

    public LevelParams() {
        Difficult = 1;
        TrayBlockers = 0;
        Coins = 0;
        Clocks = 0;
        Bombs = 0;
        Links = 0;
        Chains = 0;
        Spikes = 0;
        Chameleons = 0;
        MoveCounters = 0;
    }

    public int Difficult { get; set; }

    public int Coins { get; set; }
    public int Clocks { get; set; }
    public int Bombs { get; set; }
    public int Links { get; set; }
    public int TrayBlockers { get; set; }
    public int Chains { get; set; }
    public int Spikes { get; set; }
    public int Chameleons { get; set; }
    public int MoveCounters { get; set; }
}
