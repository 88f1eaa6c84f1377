/// <summary>
/// Turn-based match states, from auto-matching at 0 to canceled at 4.
/// </summary>
public enum GP_TBM_MatchStatus {
    MATCH_STATUS_AUTO_MATCHING = 0,
    MATCH_STATUS_ACTIVE = 1,
    MATCH_STATUS_COMPLETE = 2,
    MATCH_STATUS_EXPIRED = 3,
    MATCH_STATUS_CANCELED = 4
}
