/// <summary>
/// Sorting layer name constants, matched by string against the project's sorting layers.
/// </summary>
public class SortingLayers {
	public const string MovingChip = "MovingChip";

	public const string OverAll = "GMOverAll";
	public const string ScreenLock = "GMScreenLock";
}
