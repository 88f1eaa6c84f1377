/// <summary>
/// Visibility states of an achievement, implicitly numbered 0 to 2 from unlocked to hidden.
/// </summary>
public enum GPAchievementState
{
    /** Represents an achievement which is unlocked. */
    STATE_UNLOCKED,
 
    /** Represents an achievement which has been revealed, but not yet unlocked. */
    STATE_REVEALED,
 
    /** Represents an achievement which has not yet been revealed. */
    STATE_HIDDEN
}
