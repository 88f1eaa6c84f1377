/// <summary>
/// Four booster kinds numbered from zero, with None at -1 for no booster.
/// </summary>
public enum BoosterType
	{
		Reverse = 0,
		Magnet = 1,
		Hammer = 2,
		Shuffle = 3,

		None = -1
	}
