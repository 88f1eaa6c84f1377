/// <summary>
/// Prize tiers. Small rewards 1 to 7 and large rewards 8 to 14 follow RollItem's item order, so
/// each large tier equals the matching small tier plus seven.
/// </summary>
public enum PrizeLevel
{
	MinimumPrize = 0,

	SmallReverse = 1,

	SmallMagnet = 2,

	SmallHammer = 3,
	
	SmallShuffle = 4,

	SmallLives = 5,

	SmallSpins = 6,

	SmallCoins =7,

	LotsOfReverse = 8,

	LotsOfMagnet = 9,

	LotsOfHammer = 10,
	
	LotsOfShuffle = 11,

	LotsOfLives = 12,

	LotsOfSpins = 13,

	LotsOfCoins	= 14

}
