/*
 * Holds per-level extra settings: a type, a style, a crystal count, a hidden flag and three star
 * values that default to 5000, 10000 and 20000.
 */
using System;

public class LevelAddInfo {

    /// <summary>
    /// Crystal keeps the int default of 0 here; only the full constructor sets it.
    /// </summary>
    public LevelAddInfo() {
        Type = 0;
        Style = 0;
        OneStar = 5000;
        TwoStar = 10000;
        ThreeStar = 20000;
        Hidden = false;
    }

    public LevelAddInfo(int type, int style, int crystal, int oneStar, int twoStar, int threeStar, bool hidden) {
        Type = type;
        Style = style;
        Crystal = crystal;
        OneStar = oneStar;
        TwoStar = twoStar;
        ThreeStar = threeStar;
        Hidden = hidden;
    }

    public int Type { get; set; }
    public int Style { get; set; }
    public int Crystal { get; set; }
    public int OneStar { get; set; }
    public int TwoStar { get; set; }
    public int ThreeStar { get; set; }
    public bool Hidden { get; set; }
}
