/// <summary>
/// Level rule sets; Standart is zero, and the timed variants are 1 and 2.
/// </summary>
public enum LevelType {
	Standart = 0,
	StarsForTime = 1,
	LimitedTime = 2
}
