/// <summary>
/// Leaderboard time windows, listed widest first, though values rise from TODAY at 0.
/// </summary>
public enum GPBoardTimeSpan 
{
    ALL_TIME = 2,

    WEEK = 1,
	
	TODAY = 0
}
