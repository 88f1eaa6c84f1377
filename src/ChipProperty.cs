/// <summary>
/// Counts how many chips of one type may still be handed out, at three per group: 4 groups give 12,
/// and TakeOne fails once all 12 are taken. Setting GroupCount resets the count to three times the
/// new value.
/// </summary>
public class ChipProperty
{
    public ChipProperty(ChipType type, int groupCount)
	{
		Type = type;
		_groupCount = groupCount;
		_freeChips = groupCount * LevelGenerator.CHIPS_PER_GROUP;
	}

	public ChipProperty(ChipType type, int groupCount, bool limited)
	{
		Type = type;
		_groupCount = groupCount;
		_freeChips = groupCount * LevelGenerator.CHIPS_PER_GROUP;
		IsLimited = limited;
	}

    public ChipType Type { get; set; }

	public int GroupCount
	{
		get
		{
			return _groupCount;
		}

		set
		{
			_groupCount = value;
			_freeChips = _groupCount * LevelGenerator.CHIPS_PER_GROUP;
		}
	}

	public bool IsLimited { get; set; }

    private int _freeChips;
    private int _groupCount;

    public bool TakeOne()
    {
        if (IsStillAvailable())
        {
            --_freeChips;
            return true;
        }
        return false;
    }

    public bool IsStillAvailable()
    {
        return _freeChips > 0;
    }

    public int HowManyRemained()
    {
        return _freeChips;
    }
}
