using System.Collections;

/// <summary>
/// Level Data Wrapper. Contains methods for loading and saving level data.
/// </summary>
public class LevelDW
{
	private int actualType = - 1;
	private int actualStyle = - 1;
	private int actualTime = - 1;

	/// <summary>
	/// Level type defined by LevelType enum.
	/// </summary>
	public int Type
	{
		get;
		set;
	}

	/// <summary>
	/// Level style defined by LevelStyle enum.
	/// </summary>
	public int Style
	{
		get;
		set;
	}

	/// <summary>
	/// Crystal defined in ServerConfig for this level.
	/// </summary>
	public int Crystal
	{
		get;
		set;
	}
	
	/// <summary>
	/// Get score for 1 star for this level.
	/// </summary>
	public int OneStar
	{
		get;
		set;
	}

	/// <summary>
	/// Get score for 2 stars for this level.
	/// </summary>
	public int TwoStar
	{
		get;
		set;
	}

	/// <summary>
	/// Get score for 3 stars for this level.
	/// </summary>
	public int ThreeStar
	{
		get;
		set;
	}

	/// <summary>
	/// A level can be hidden in a map and it is not counted as a normal level.
	/// </summary>
	public bool Hidden
	{
		get;
		set;
	}

	/// <summary>
	/// LevelId or empty if not defined. For this level gets levels data (Type, Style, Crystal) from ServerConfig.
	/// </summary>
	public string LevelId
	{
		get;
		set;
	}

	/// <summary>
	/// Level index.
	/// </summary>
	public int Index
	{
		get;
		set;
	}

	/// <summary>
	/// Gets 1-based index of this level for using in display to the user.
	/// </summary>
	public int IndexFromOne
	{
		get
		{
			return Index + 1;
		}
	}

	/// <summary>
	/// Gets fake level index for displaying on Play scene and for progress.
	/// FakeIndex is lower then Index for level counts with hidden levels.
	/// </summary>
	public int FakeIndex
	{
		get;
		set;
	}

	/// <summary>
	/// Gets 1-based fake index of this level for using in display to the user (Play scene).
	/// </summary>
	public int FakeIndexFromOne
	{
		get
		{
			return FakeIndex + 1;
		}
	}

	public LevelDW()
	{
		LevelId = string.Empty;

		Type = 1;
		Style = 0;
		Crystal = 0;
		OneStar = 5000;
		TwoStar = 10000;
		ThreeStar = 20000;

		Hidden = false;

		Index = - 1;
		FakeIndex = - 1;

		ResetCachedValues();
	}

	/// <summary>
	/// Gets if level is completed from LevelsStorage.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			return LevelsStorage.Instance.IsLevelCompleted(LevelId);
		}
	}

	/// <summary>
	/// Sets level as completed in LevelsStorage.
	/// </summary>
	public void SetLevelCompleted()
	{
		LevelsStorage.Instance.SetLevelCompleted(LevelId, false);
	}
	
	/// <summary>
	/// Is level start registered - is analytics event sent for level start.
	/// </summary>
	public bool IsLevelStartRegistered
	{
		get
		{
			return UnityEngine.PlayerPrefs.GetInt("LevelStartRegistered_" + LevelId, 0) == 1;
		}
	}

	/// <summary>
	/// Set level start as registered so that it will not be sent again.
	/// </summary>
	public void SetLevelStartRegistered()
	{
		UnityEngine.PlayerPrefs.SetInt("LevelStartRegistered_" + LevelId, 1);
	}

	/// <summary>
	/// Gets or sets best score for the level (for getting stars).
	/// </summary>
	public int BestScore
	{
		get
		{
			return UnityEngine.PlayerPrefs.GetInt("BestResult_" + LevelId, - 1);
		}
		set
		{
			UnityEngine.PlayerPrefs.SetInt("BestResult_" + LevelId, value);
		}
	}

	/// <summary>
	/// Gets number of stars for the level.
	/// </summary>
	public int GetLevelStars()
	{
		int bestScore = BestScore;

		if(bestScore == - 1)
		{
			return 0;
		}

		if(bestScore >= ThreeStar)
		{
			return 3;
		}

		return bestScore >= TwoStar ? 2 : 1;
	}
	
	/// <summary>
	/// Gets the actual level type, combined from data from this Data Wrapper and data from ServerConfig.
	/// Time level overrides any level type.
	/// </summary>
	public LevelType ActualType
	{
		get
		{
			if(actualType == - 1)
			{
				if(ActualTime > 0)
				{
					actualType = (int)LevelType.TimeLevel;
				}
				else
				{
					actualType = Type;
				}
			}

			return (LevelType)actualType;
		}
	}

	/// <summary>
	/// Gets the actual level style, combined from data from this Data Wrapper and data from ServerConfig.
	/// Time level without golden would be silver.
	/// </summary>
	public LevelStyle ActualStyle
	{
		get
		{
			if(actualStyle == - 1)
			{
				if(ActualTime > 0 && Style == (int)LevelStyle.DefaultStyle)
				{
					actualStyle = (int)LevelStyle.SilverStyle;
				}
				else
				{
					actualStyle = Style;
				}
			}

			return (LevelStyle)actualStyle;
		}
	}

	/// <summary>
	/// Gets the actual level time, combined from data from this Data Wrapper and LevelId data from ServerConfig.
	/// </summary>
	public int ActualTime
	{
		get
		{
			if(actualTime == - 1)
			{
				actualTime = Singleton<ServerConfig>.Instance.GetTimeForLevel(LevelId);
			}

			return actualTime;
		}
	}

	/// <summary>
	/// Resets cached values.
	/// </summary>
	public void ResetCachedValues()
	{
		actualType = - 1;
		actualStyle = - 1;
		actualTime = - 1;
	}

	#region ServerConfig loading/saving
	/// <summary>
	/// Load level data from Hastable. 
	/// </summary>
	/// <param name="levelObject">Hastable to load level data from.</param>
	public void LoadData(Hashtable levelObject)
	{
		LevelId = levelObject["Level"] != null ? levelObject["Level"].ToString() : string.Empty;

		Type = levelObject["Type"] != null ? int.Parse(levelObject["Type"].ToString()) : 1;

		Style = levelObject["Style"] != null ? int.Parse(levelObject["Style"].ToString()) : 0;

		Crystal = levelObject["Crystal"] != null ? int.Parse(levelObject["Crystal"].ToString()) : 0;

		OneStar = levelObject["OneStar"] != null ? int.Parse(levelObject["OneStar"].ToString()) : 200;

		TwoStar = levelObject["TwoStar"] != null ? int.Parse(levelObject["TwoStar"].ToString()) : 150;

		ThreeStar = levelObject["ThreeStar"] != null ? int.Parse(levelObject["ThreeStar"].ToString()) : 100;

		Hidden = levelObject["Hidden"] != null ? bool.Parse(levelObject["Hidden"].ToString()) : false;

		ResetCachedValues();
	}

	/// <summary>
	/// Save current level data to Hastable. 
	/// </summary>
	/// <param name="levelObject">Hastable to save data to.</param>
	public void SaveData(Hashtable levelObject)
	{
		levelObject.Add("Level", LevelId);
		levelObject.Add("Type", Type);
		levelObject.Add("Style", Style);
		levelObject.Add("Crystal", Crystal);
		levelObject.Add("OneStar", OneStar);
		levelObject.Add("TwoStar", TwoStar);
		levelObject.Add("ThreeStar", ThreeStar);
		levelObject.Add("Hidden", Hidden);
	}
	#endregion
}
