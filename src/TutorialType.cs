/// <summary>
/// The tutorials of TutorialController and the overlays. A finished one is kept as
/// "TutorialType" + name; the numbers cross devices through sync, so they never change.
/// </summary>
public enum TutorialType
{
	First = 0,
	Boosters = 1,
	Linked = 2,
	Chains = 3,
	Spikes = 4,
	Countdown = 5,
	TrayBlock = 6,
	Cracks = 7,
	Stack = 8,
	Lives = 9,
	Levels = 10,
	Quest = 11,
	StarsChest = 12,
	Totems = 13,
	TotemsChains = 14
}
