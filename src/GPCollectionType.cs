/// <summary>
/// Which players' scores a leaderboard covers; GLOBAL is the zero default.
/// </summary>
public enum GPCollectionType
{
	/** Includes public scores of all players. */
	GLOBAL = 0,

	/** Includes public scores of players in the signed in player's circles. */
	FRIENDS = 1
}
