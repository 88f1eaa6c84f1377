using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Episode data wrapper. Contains methods for loading and saving episode data and has some helper methods used in InfinityMap.
/// See LevelsStorage and ServerConfig classes as these are used to load and save levels data.
/// </summary>
public class EpisodeDW
{
	/// <summary>
	/// Text Comment field for helping distinguish episodes in ServerConfig. Not used by the Game.
	/// </summary>
	public string Comment;

	/// <summary>
	/// Episode id. Used to obtain episode properties from ServerConfig config.
	/// Ids are defined in ServerConfig.
	/// </summary>
	public int EpisodeId = - 1;

	/// <summary>
	/// Index in episode order when Episode is part of main line.
	/// </summary>
	public int MainLineEpisodeIndex = - 1;

	/// <summary>
	/// Special episode type.
	/// Type of episode may change the attributes that are used for this episode in the Game.
	/// For example QuestShip episode uses quests, level order, maps and chests from selected profile and main line.
	/// This is done for A/B Testing to quickly change quests without needing update the Game.
	/// </summary>
	public SpecialEpisodeType SpecialEpisode = SpecialEpisodeType.DefaultEpisode;

	/// <summary>
	/// Id of QuestChain episode. Used by EpisodeMap to get levels and quests for this episode from QuestChainManager instead of from ServerConfig.
	/// </summary>
	public const int QuestChainsEpisodeId = 7;

	/// <summary>
	/// If this is first episode. Used for displaying tutorial.
	/// </summary>
	public bool IsFirstEpisode
	{
		get
		{
			return EpisodeId == 0;
		}
	}

	/// <summary>
	/// If this is bonus episode. Used in GameResult and LevelIcon.
	/// </summary>
	public bool IsBonusEpisode
	{
		get
		{
			return SpecialEpisode == SpecialEpisodeType.BonusLevelsEpisode;
		}
	}

	/// <summary>
	/// Is it a quest episode. Used in GameResult and to determine map names.
	/// </summary>
	public bool IsQuestEpisode
	{
		get
		{
			return IsQuestShipEpisode || IsQuestChainsEpisode;
		}
	}

	/// <summary>
	/// Is it a QuestShip episode. Used in GameResult, EpisodeMap and ServerConfig.
	/// QuestShip episode uses quests, level order, maps and chests from profile and main line, so it can be changed without needing to update the game. 
	/// </summary>
	public bool IsQuestShipEpisode
	{
		get
		{
			return SpecialEpisode == SpecialEpisodeType.QuestShipEpisode;
		}
	}

	/// <summary>
	/// Is it a QuestChain episode. Used in EpisodeDW, GameResult and ServerConfig.
	/// QuestChains episode uses levels from QuestChainManager instead of ServerConfig.
	/// It may contain more or less than 3 levels per quest.
	/// Map names for this episode are constructed differently - by using keywords in map and not incremental naming.  
	/// </summary>
	public bool IsQuestChainsEpisode
	{
		get
		{
			return EpisodeId == QuestChainsEpisodeId;
		}
	}

	/// <summary>
	/// Is it a MainLine episode.
	/// </summary>
	public bool IsMainLineEpisode
	{
		get
		{
			return SpecialEpisode == SpecialEpisodeType.MainLineEpisode;
		}
	}

	/// <summary>
	/// Is episode completed. Used only for checking if behind also completed.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			return CompletedLevelCount >= LevelCount;
		}
	}

	/// <summary>
	/// List of levels in episode, used in ServerConfig.
	/// Some levels may be hidden. 
	/// </summary>
	public List<LevelDW> Levels = new List<LevelDW>();

	/// <summary>
	/// List of chests to be shown in map.
	/// </summary>
	public List<ChestDW> Chests = new List<ChestDW>();

	/// <summary>
	/// List of quests to be shown in map.
	/// </summary>
	public List<QuestDW> Quests = new List<QuestDW>();

	/// <summary>
	/// List of special map regions (i.e. Easter).
	/// </summary>
	public List<MapRegionDW> MapRegions = new List<MapRegionDW>();

	/// <summary>
	/// Is episode start registered - is analytics event sent for episode start.
	/// </summary>
	public bool IsEpisodeOpenRegistered
	{
		get
		{
			return PlayerPrefs.GetInt("EpisodeOpenRegistered_" + EpisodeId, 0) == 1;
		}
	}

	/// <summary>
	/// Set episode start as registered so that it will not be sent again.
	/// </summary>
	public void SetEpisodeOpenRegistered()
	{
		PlayerPrefs.SetInt("EpisodeOpenRegistered_" + EpisodeId, 1);
	}

	/// <summary>
	/// Get number of level in episode.
	/// </summary>
	public int LevelCount
	{
		get
		{
			return Levels.Count;
		}
	}

	/// <summary>
	/// Get number of levels in episode, excluding the hidden levels.
	/// </summary>
	public int LevelCountNoHidden
	{
		get
		{
			return Levels.Where(l => ! l.Hidden).Count();
		}
	}

	/// <summary>
	/// Get number of completed levels in episode.
	/// </summary>
	public int CompletedLevelCount
	{
		get
		{
			return Levels.Where(l => l.IsCompleted).Count();
		}
	}

	/// <summary>
	/// Returns last completed level or null if none levels are completed.
	/// Used for in episode map for focusing.
	/// </summary>
	public LevelDW LastCompletedLevel
	{
		get
		{
			return Levels.LastOrDefault(l => l.IsCompleted && ! l.Hidden);
		}
	}

	/// <summary>
	/// Used for in episode map for focusing.
	/// </summary>
	public LevelDW FirstLevelNotThreeStars
	{
		get
		{
			return Levels.FirstOrDefault(l => l.GetLevelStars() < 3);
		}
	}

	/// <summary>
	/// Gets current selected level.
	/// </summary>
	/// <returns>LevelDW of current selected level.</returns>
	public LevelDW Level()
	{
		return Level(GameStateManager.Instance.SelectedLevel);
	}

	/// <summary>
	/// Gets level based on level index.
	/// </summary>
	/// <param name="levelIndex">Level index</param>
	/// <returns>LevelDW based on level index.</returns>
	public LevelDW Level(int levelIndex)
	{
		return Levels.FirstOrDefault(l => l.Index == levelIndex);
	}

	/// <summary>
	/// Gets level based on levelId.
	/// </summary>
	/// <param name="levelId">LevelId</param>
	/// <returns>LevelDW based on levelId.</returns>
	public LevelDW Level(string levelId)
	{
		return Levels.FirstOrDefault(l => l.LevelId == levelId);
	}

	/// <summary>
	/// Adds a level at the end of Levels list.
	/// </summary>
	/// <param name="levelId">LevelId of the level.</param>
	public LevelDW AddLevel(string levelId)
	{
		LevelDW newLevel = new LevelDW();
		newLevel.LevelId = levelId;

		Levels.Add(newLevel);

		UpdateLevelIndexes();

		return newLevel;
	}

	/// <summary>
	/// Removes level from the list.
	/// </summary>
	/// <param name="levelId">Level to be removed.</param>
	public void RemoveLevel(string levelId)
	{
		RemoveLevel(Level(levelId));
	}

	/// <summary>
	/// Removes level from the list.
	/// </summary>
	/// <param name="level">Level to be removed.</param>
	public void RemoveLevel(LevelDW level)
	{
		if(level == null)
		{
			return;
		}

		if(Levels.Contains(level))
		{
			Levels.Remove(level);
		}

		UpdateLevelIndexes();
	}

	/// <summary>
	/// Moves a level one place up (order) in the list. 
	/// </summary>
	/// <param name="levelIndex">Level index of level to be moved.</param>
	/// <returns>True if moved successfully, false on failure.</returns>
	public bool MoveLevelUp(int levelIndex)
	{
		if(levelIndex >= Levels.Count - 1)
		{
			return false;
		}

		SwapLevels(levelIndex, levelIndex + 1);

		return true;
	}

	/// <summary>
	/// Moves a level one place down (order) in the list.
	/// </summary>
	/// <param name="levelIndex">Level index of level to be moved.</param>
	/// <returns>True if moved successfully, false on failure.</returns>
	public bool MoveLevelDown(int levelIndex)
	{
		if(levelIndex == 0)
		{
			return false;
		}

		SwapLevels(levelIndex, levelIndex - 1);

		return true;
	}

	/// <summary>
	/// Swaps 2 levels in the Levels list and updates level indexes.
	/// </summary>
	/// <param name="lev1">First level index to be swapped.</param>
	/// <param name="lev2">Second level index to be swapped.</param>
	private void SwapLevels(int lev1, int lev2)
	{
		LevelDW temp = Levels[lev1];
		Levels[lev1] = Levels[lev2];
		Levels[lev2] = temp;

		UpdateLevelIndexes();
	}

	/// <summary>
	/// Updates level indexes after 1 level has been moved or deleted.
	/// </summary>
	private void UpdateLevelIndexes()
	{
		int index = 0;
		int fakeIndex = 0;
		for(int i = 0; i < Levels.Count; i++)
		{
			Levels[i].Index = index;
			Levels[i].FakeIndex = fakeIndex;

			index ++;     // Real index

			if(! Levels[i].Hidden)     // FakeIndex is real index but excluding hidden levels
			{
				fakeIndex ++;
			}
		}
	}

	/// <summary>
	/// Sorts levels based on level index. 
	/// </summary>
	private void SortLevels()
	{
		Levels = Levels.OrderBy(l => l.Index).ToList();
	}

	#region Progress
	/// <summary>
	/// Get number of stars earned on this episode.
	/// </summary>
	/// <returns>Number of stars earned for episode.</returns>
	public int GetEpisodeStars()
	{
		int stars = 0;

		foreach(LevelDW level in Levels)
		{
			stars += level.GetLevelStars();
		}

		return stars;
	}
	#endregion

	#region Maps, Chests, Quests
	/// <summary>
	/// Get next uncompleted map. Needed for idle level handling.
	/// </summary>
	/// <param name="levelIndex">Level Index of current level.</param>
	/// <returns>Map index or -1 if there is no uncompleted map in this episode.</returns>
	public int GetNextUncompletedMap(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return - 1;
		}

		levelIndex = level.FakeIndex;

		MapRegionDW map = MapRegions.FirstOrDefault(m => m.Index >= levelIndex && m.State < AddContentState.Completed);

		if(map == null)
		{
			return - 1;
		}

		return map.Index;
	}

	/// <summary>
	/// Gets map by level index.
	/// </summary>
	/// <param name="levelIndex">Level index to get map for.</param>
	/// <returns>Map or null if there is no.</returns>
	public MapRegionDW GetMapForIndex(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return null;
		}

		levelIndex = level.FakeIndex;

		return MapRegions.FirstOrDefault(m => m.Index == levelIndex);
	}

	/// <summary>
	/// Get next uncompleted chest. Needed for idle level handling.
	/// </summary>
	/// <param name="levelIndex">Level Index of current level.</param>
	/// <returns>Chest index or -1 if there is no uncompleted chest in this episode.</returns>
	public int GetNextUncompletedChestIndex(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return - 1;
		}

		levelIndex = level.FakeIndex;

		ChestDW chest = Chests.FirstOrDefault(c => c.Index >= levelIndex && ! c.IsReceived);

		if(chest == null)
		{
			return - 1;
		}

		return chest.Index;
	}

	/// <summary>
	/// Gets chest by level index.
	/// </summary>
	/// <param name="levelIndex">Level index to get chest for.</param>
	/// <returns>Chest or null if there is no chest for given level index.</returns>
	public ChestDW GetChestForIndex(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return null;
		}

		levelIndex = level.FakeIndex;

		return Chests.FirstOrDefault(c => c.Index == levelIndex);
	}

	/// <summary>
	/// Get next uncompleted quest. Needed for idle level handling.
	/// </summary>
	/// <param name="levelIndex">Level Index of current level.</param>
	/// <returns>Quest index or -1 if there is no uncompleted quest in this episode.</returns>
	public int GetNextUncompletedQuest(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return - 1;
		}

		levelIndex = level.FakeIndex;

		QuestDW quest = Quests.FirstOrDefault(c => c.Index >= levelIndex && ! c.IsCompleted);

		if(quest == null)
		{
			return - 1;
		}

		return quest.Index;
	}

	/// <summary>
	/// Gets quest by level index.
	/// </summary>
	/// <param name="levelIndex">Level index to get quest for.</param>
	/// <returns>Quest or null if there is no quest for given level index.</returns>
	public QuestDW GetQuestForIndex(int levelIndex)
	{
		LevelDW level = Level(levelIndex);

		if(level == null)
		{
			return null;
		}

		levelIndex = level.FakeIndex;

		return Quests.FirstOrDefault(c => c.Index == levelIndex);
	}
	#endregion

	#region ServerConfig loading/saving
	public void LoadData(Hashtable episodeObject)
	{
		if(episodeObject["EpisodeId"] != null)
		{
			EpisodeId = int.Parse(episodeObject["EpisodeId"].ToString());
		}

		// Not used by the game, just to distinguish episodes in ServerConfig
		Comment = episodeObject.Contains("Comment") ? episodeObject["Comment"].ToString() : string.Empty;

		SpecialEpisode = (SpecialEpisodeType)(episodeObject.Contains("SpecialRole") ? int.Parse(episodeObject["SpecialRole"].ToString()) : (int)SpecialEpisodeType.DefaultEpisode);

		MainLineEpisodeIndex = episodeObject.Contains("MainLineIndex") ? int.Parse(episodeObject["MainLineIndex"].ToString()) : - 1;

		if(episodeObject["Levels"] != null)
		{
			ArrayList levelObjects = episodeObject["Levels"] as ArrayList;

			if(levelObjects != null)
			{
				foreach(Hashtable levelObject in levelObjects)
				{
					LevelDW lev = new LevelDW();
					lev.LoadData(levelObject);

					Levels.Add(lev);
				}
			}

			UpdateLevelIndexes();
		}

		if(episodeObject["Chests"] != null)
		{
			ArrayList chestObjects = episodeObject["Chests"] as ArrayList;

			if(chestObjects != null)
			{
				foreach(Hashtable chestObject in chestObjects)
				{
					int index = chestObject["Index"] != null ? int.Parse(chestObject["Index"].ToString()) : 0;
					string id = chestObject["Id"] != null ? chestObject["Id"].ToString() : string.Empty;

					ChestDW chest = new ChestDW(index, id);

					Chests.Add(chest);
				}
			}
		}

		if(episodeObject["Quests"] != null)
		{
			ArrayList questObjects = episodeObject["Quests"] as ArrayList;

			if(questObjects != null)
			{
				foreach(Hashtable questObject in questObjects)
				{
					int index = questObject["Index"] != null ? int.Parse(questObject["Index"].ToString()) : 0;
					string id = questObject["Id"] != null ? questObject["Id"].ToString() : string.Empty;

					QuestDW quest = new QuestDW(index, id);

					Quests.Add(quest);
				}
			}
		}

		if(episodeObject["Maps"] != null)
		{
			ArrayList mapObjects = episodeObject["Maps"] as ArrayList;

			if(mapObjects != null)
			{
				foreach(Hashtable mapObject in mapObjects)
				{
					int index = mapObject["Index"] != null ? int.Parse(mapObject["Index"].ToString()) : 0;
					string pieceId = mapObject["PieceId"] != null ? mapObject["PieceId"].ToString() : string.Empty;

					MapRegionDW map = new MapRegionDW(index, pieceId);

					MapRegions.Add(map);
				}
			}
		}
	}

	public void SaveData(Hashtable episodeObject)
	{
		episodeObject.Add("EpisodeId", EpisodeId);

		// Not used by the game, just to distinguish episodes in ServerConfig
		episodeObject.Add("Comment", Comment);

		episodeObject.Add("SpecialRole", (int)SpecialEpisode);

		episodeObject.Add("MainLineIndex", MainLineEpisodeIndex);

		// Save levels
		ArrayList levelObjects = new ArrayList();

		UpdateLevelIndexes();

		foreach(LevelDW level in Levels)
		{
			Hashtable levelObject = new Hashtable();

			level.SaveData(levelObject);

			levelObjects.Add(levelObject);
		}

		episodeObject.Add("Levels", levelObjects);

		// Save chests
		ArrayList chestObjects = new ArrayList();

		foreach(ChestDW chest in Chests)
		{
			Hashtable Chest = new Hashtable();

			Chest.Add("Index", chest.Index);
			Chest.Add("Id", chest.Id);

			chestObjects.Add(Chest);
		}

		episodeObject.Add("Chests", chestObjects);

		// Save quests
		ArrayList questObjects = new ArrayList();

		foreach(QuestDW quest in Quests)
		{
			Hashtable Quest = new Hashtable();

			Quest.Add("Index", quest.Index);
			Quest.Add("Id", quest.Id);

			questObjects.Add(Quest);
		}

		episodeObject.Add("Quests", questObjects);

		// Save maps
		ArrayList mapObjects = new ArrayList();

		foreach(MapRegionDW map in MapRegions)
		{
			Hashtable Map = new Hashtable();

			Map.Add("Index", map.Index);
			Map.Add("PieceId", map.PieceId);

			mapObjects.Add(Map);
		}

		episodeObject.Add("Maps", mapObjects);
	}
	#endregion
}
