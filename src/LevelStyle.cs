/// <summary>
/// Level looks; Standart is zero, the default when unset.
/// </summary>
public enum LevelStyle
	{
		Standart = 0,
		Glass = 1,
		Gold = 2
	}
