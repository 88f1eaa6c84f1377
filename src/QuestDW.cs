using UnityEngine;

/// <summary>
/// Quest Data Wrapper. Quest has a place in map (index) and content.
/// </summary>
public class QuestDW
{
	public QuestDW()
	{
		Index = 0;
		Id = string.Empty;
	}

	public QuestDW(int index, string id)
	{
		Index = index;
		Id = id;
	}

	/// <summary>
	///  Quest index defines Quest place in the map.
	/// </summary>
	public int Index
	{
		get;
		set;
	}

	/// <summary>
	/// Quest id defines unique quest like quest16_17_18_Gold.
	/// </summary>
	public string Id
	{
		get;
		set;
	}

	/// <summary>
	/// Gets or sets this quest state in PlayerPrefs.
	/// </summary>
	public AddContentState State
	{
		get
		{
			return (AddContentState)PlayerPrefs.GetInt("QuestState_" + Id, (int)AddContentState.Locked);
		}
		set
		{
			PlayerPrefs.SetInt("QuestState_" + Id, (int)value);
		}
	}

	/// <summary>
	///  Gets bool indicating if this quest is completed.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			return State >= AddContentState.Completed;
		}
	}

	/// <summary>
	/// Gets ServerConfig.BonusPackDO from ServerConfig for this quest.
	/// </summary>
	public ServerConfig.BonusPackDO BonusPack
	{
		get
		{
			return Singleton<ServerConfig>.Instance.GetBonusPack(Id);
		}
	}
}
