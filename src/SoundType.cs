/// <summary>
/// AudioController plays sounds[(int)sound], so the sounds array follows this order. The reels'
/// stop sounds are 15, 16 and 17 (TotemLane plays 15 + reel), and the star sounds follow one
/// another from Star1 (WinPanel plays Star1 + star).
/// </summary>
public enum SoundType
{
	Blocked = 0,
	ButtonClick = 1,
	ChainBreak = 2,
	FloorExpl = 3,
	FloorTap = 4,
	GemMatchTray = 5,
	GemTap = 6,
	GemsFlyStart = 7,
	GetCoin = 8,
	Hammer = 9,
	HintMatch3 = 10,
	HintReverse = 11,
	Ice = 12,
	LevelsScroll = 13,
	LifeAdd = 14,
	TotemStop1 = 15,
	TotemStop2 = 16,
	TotemStop3 = 17,
	LifeGone = 18,
	Popup = 19,
	ShopBuy = 20,
	Shuffle = 21,
	Star1 = 22,
	Star2 = 23,
	Star3 = 24,
	StarWin3 = 25,
	Success = 26,
	TotemCoins = 27,
	TotemPull = 28,
	TotemSpin = 29,
	TotemWinBasic = 30,
	TotemWinMax = 31
}
