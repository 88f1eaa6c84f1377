/// <summary>
/// Shared state, source and option enumerations. Apart from ABTestOption, members take implicit
/// values from zero in declared order, so inserting or reordering members shifts any value cast to
/// or from int.
/// </summary>
public enum DailyGoalState
{
    NotActivated,
    Active,
    BetweenGoals,
}

public enum BoosterState
{
    Locked,
    Enabled,
    Disabled
}

public enum ResourceReceiveSource
{
    None,
    Start,
    DailyReward,
    DailyGoal,
    Chest,
    FinalChest,
    Totems,
    Quest,
    BonusLevel,
    Purchase,
    StarterPack,
    FavoriteBoosters,
    LevelPrize,
    Video,
}

public enum CoinsSpentTarget
{
    None,
    BoosterReverse,
    BoosterMagnet,
    BoosterHammer,
    BoosterShuffle,
    ContinueGame,
    RestoreLives,
    UnlimitedLives,
    UnlockChest
}

public enum ActionAfterLevelsTutorial {
    MoveToNextAndUnlock,
    Unlock,
    DoNothing
}

public enum Offer {
	None,
	StarterPack,
	FavoriteBoosters,
}

public enum GoalPrize {
	Small, Medium, Big
}

public enum ABTestOption {
	/// <summary>
	/// Explicit values keep each option's integer fixed whatever the member order.
	/// </summary>
	StandartLevels	= 0,
	EasyLevels		= 1,
}

public enum QuestChainsLockState {
	Locked,
	UnlockedNotAnimated,
	UnlockedAndAnimated
}
