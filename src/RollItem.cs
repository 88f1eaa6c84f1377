/// <summary>
/// Prize items numbered 1 to 7, in PrizeLevel's small-prize order, so zero matches none.
/// </summary>
public enum RollItem
    {
		Reverse = 1,

		Magnet = 2,

		Hammer = 3,
		
		Shuffle = 4,
		
		Lives = 5,
		
		Spins = 6,
		
		Coins = 7
		
    }
