/// <summary>
/// CHIP_1 to CHIP_12 carry values 1 to 12. Stone, gold and time follow at 13 to 15, and DUMMY is
/// -1.
/// </summary>
public enum ChipType
	{
		// Used for an empty slot while playing
		DUMMY = -1,
		
		CHIP_1 = 1,
		CHIP_2 = 2,
		CHIP_3 = 3,
		CHIP_4 = 4,
		CHIP_5 = 5,
		CHIP_6 = 6,
		CHIP_7 = 7,
		CHIP_8 = 8,
		CHIP_9 = 9,
		CHIP_10 = 10,
		CHIP_11 = 11,
		CHIP_12 = 12,
		
		CHIP_STONE = 13,
		
		CHIP_GOLD = 14,
		
		CHIP_TIME = 15
	}
