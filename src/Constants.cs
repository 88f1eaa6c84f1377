/// <summary>
/// Small value lists for a social platform's app requests, profile gender, HTTP verbs, permission
/// replies, picture sizes and request actions.
/// </summary>
public enum FB_AppRequestState
{
    Pending,
    Deleted
}

public enum FB_Gender
{
    Male=1,
    Female=2
}

public enum FB_HttpMethod
{
    GET, POST, DELETE
}

public enum FB_PermissionStatus
{
    Granted,
    Declined
}

public enum FB_ProfileImageSize
{
    large, normal, small, square
}

public enum FB_RequestActionType
{
    Send, AskFor, Turn, Undefined
}

public enum TutorialCategory {
	None = 0,

	MapIntro             = 1005,
	TotemsIntro          = 1010,
	LevelsIntro          = 1100,
	LevelsContinue       = 1105,
	LevelsBeforeChest    = 1110,
	LevelsBeforeLimitedTime = 1115,
	LevelsFinalChestSuccess = 1120,
	LevelsFinalChestFail    = 1125,

	LevelsPack1FirstSeal          = 1150,
	LevelsPack2MapTotems          = 1160,
	LevelsPack3AfterChest         = 1170,
	LevelsPack5MapQuestShip       = 1180,
	LevelsPack6FinalChestReceived = 1190,
	LevelsPack7FirstEmptyChest    = 1200,
	LevelsPack7SecondEmptyChest   = 1210,
	LevelsPack89EmptyChest        = 1215,
	LevelsPack10Intro             = 1220,
	LevelsPack10TimeOut           = 1225,
	LevelsPack10FinalChestReached = 1230,

	GameHowToPlay        = 1500,
	GameReverse          = 1505,
	GameHammerMagnet     = 1510,
	GameLimitedTime      = 1515,
	GameShuffle          = 1520,
	GameChains           = 1525,
	GameSpikes           = 1530,
	GameTrayBlocker      = 1535,
	GameCountdown        = 1540,
	GameFullStack        = 1545,
	GameFullStackRestart = 1550,
	GameCracks           = 1555,
	GameBonusLevel       = 1560,
	GameDesperateSituation = 1565,

	GameGoldChips = 1570,
	GameIceIntro  = 1575,
	GameIceChips  = 1580,
	GameIceLayer  = 1585,

	SealsIntro  = 2000,
	SealsIntro2 = 2005,
	TotemsNoSpins = 1015,
	TotemsSealWon = 1020,

	CommonNoLives = 1700,
	CommonQuest   = 1710,

	QuestChainsIntro = 2100,
	QuestChainsChestUnlocked = 2105,

	MapParallelFreezePacks = 1050,
	MapSealsAdaptationIntro = 1055,
}


public enum TutorialManagerMapEvents {
	MapOpened,
	MapPieceClicked,
	ParallelFreezePacksReceived,
	SealsButtonClicked
}


public enum TutorialManagerLevelsEvents {
	LevelsOpened,
	LevelClicked,
	TutorialFinished,
	ChestContentReceived,
	MapPieceUnlocked,
	FinalChestReached,
	SealBoxOpened,
	SealSceneUnloaded,
}


public enum TutorialManagerGameEvents {
	LevelStarted,
	TutorialFinished,
	CrackShowed,
	IceChipsGroup,
	IceLayerGroup,
}


public enum TutorialManagerTotemsEvents {
	TotemsOpened,
	NoSpins,
	SealWon,
}


public enum TutorialManagerSealsEvents {
	SealsOpened,
	NotebookOpened,
}


public enum TutorialManagerQuestChainsEvents {
	QuestChainsOpened,
	ChestUnlocked,
}


public enum WinPanelAnimationState {
	NotStarted,
	MovingStars,
	MovingCoins,
	DailyGoalProgress,
	ButtonsProgress,
	Completed
}


public enum SceneType {
	None,
	Preload,
	Main,
	Map,
	Levels,
	Game,
	Shop,
	Totems,
	QuestChains,
	Seals
}


public enum SpecialEpisodeType {
	None,
	MainLineEpisode         = 1,
	BonusLevelsEpisode      = 2,
	QuestShipEpisode        = 3,
	ABFirstPackEpisode      = 5,
}


public enum OfferLastChanceState {
	NotScheduled,
	Scheduled,
	Showed
}


public interface IStandartSceneSupport {
	void UpdateAfterAdditiveSceneUnload(SceneType additiveScene);
	void ShowNoInternetPopup();
	void ShowPopupInfo(string message, string title, bool showGirl = false);
	void ShowLivesBuyPopup();
	void ShowPurchasePopup(bool success);
	void ShowBoosterBuyPopup(BoosterType boosterType);
	void ShowCommonOfferPopup(OfferType offer);
	void ShowStarterPackPurchasedPopup();
	bool OpenShop(string fromScreen);
}


public enum GeneratorLaunchMode {
	GenerateFromDesigner,
	PlayFromDesigner,
	PlayFromGame
}
