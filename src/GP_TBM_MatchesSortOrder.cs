/// <summary>
/// Orderings for match lists; most recent first is the zero default.
/// </summary>
public enum GP_TBM_MatchesSortOrder {
    SORT_ORDER_MOST_RECENT_FIRST = 0,
    SORT_ORDER_SOCIAL_AGGREGATION = 1
}
