/// <summary>
/// Extra content a chip can carry; NONE is zero, the default value.
/// </summary>
public enum ChipContentType
	{
		NONE = 0,
		
		COIN = 1,
		
		CLOCK = 2,
		
		BOMB = 3
	}
