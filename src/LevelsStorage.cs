/*
 * Holds the level catalogue as parallel per-episode lists, all indexed by episode position: an
 * ordered dictionary of level id to settings, plus chests, quests, map regions, comments and
 * episode ids. The shared instance is created on first access and fills these lists from a JSON
 * text asset in Resources. Save serialises the same lists back to a file under the project's asset
 * folder, using the same keys. A level's index is its position in the episode dictionary's
 * enumeration order, while its "fake" index is its position counting only non-hidden levels; that
 * mapping is built once after loading, and chest, quest and map lookups convert level indexes
 * through it first. Progress and stars come from GameStateManager completion flags and from best
 * results kept in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System.IO;

/// <summary>
/// Класс-хранилище уровней.
/// </summary>
public class LevelsStorage
{
    #region Static methods
    /// <summary>
    /// Возвращает путь до папки со всеми хранилищами в ресурсах.
    /// </summary>
    /// <returns></returns>
    public static string GetResourceStoragePath() {
        // Relative to a Resources folder, so Resources.Load can use it directly when followed by a
        // file name without extension.
        return GetStorageFolder();
    }

    /// <summary>
    /// Возвращает путь до папки со всеми хранилищами в файловой системе.
    /// </summary>
    /// <returns></returns>
    public static string GetFileStoragePath() {
        // Gives "/Mahjong/Resources/Storage/", which is meant to be appended to an absolute base
        // such as Application.dataPath, as GetFilename does.
        return STORAGE_BASE_PATH + GetStorageFolder();
    }

    /// <summary>
    /// Возвращает путь до папки со всеми хранилищами.
    /// </summary>
    /// <returns></returns>
    public static string GetStorageFolder() {
        return "Storage/";
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Конструктор.
    /// </summary>
    public LevelsStorage()
    {
        // Every per-episode list must exist before Load runs, because Load appends to them rather
        // than creating them.
        _storage = new List<IDictionary<string, LevelAddInfo>>();
        _fakeIndexes = new List<IDictionary<int, int>>();
        _chests = new List<List<Chest>>();
        _quests = new List<List<Quest>>();
        _mapRegions = new List<List<MapRegion>>();
        _storageEpisodeId = new List<int>();
        _episodeComments = new List<string>();

        // The episode numbers that IsQuestEpisode treats as quest episodes; only the two constants
        // are placed in it.
        questEpisodes = new List<int>();
        questEpisodes.Add(SmallQuestEpisodeNum);
        questEpisodes.Add(BigQuestEpisodeNum);
        // Reads the catalogue at construction, so creating an instance, including through
        // Instance, touches Resources; if the asset is missing or empty, all lists stay empty.
        Load();
    }
    #endregion

    #region Private/protected instance fields
    /// <summary>
    /// Имя директории с хранилищами.
    /// </summary>
    private const string STORAGE_BASE_PATH = "/Mahjong/Resources/";
    /// <summary>
    /// Имя файла со списком уровней.
    /// </summary>
    private const string LEVEL_STORAGE_FILENAME = "levels.txt";
    /// <summary>
    /// Имя файла со списком уровней в Resources.
    /// </summary>
    private const string RESOURCES_LEVEL_STORAGE_FILENAME = "levels";
    /// <summary>
    /// Номер бонусного эпизода.
    /// </summary>
    public const int BonusEpisodeNum = 12;
    /// <summary>
    /// Номер эпизода с тотемами.
    /// </summary>
    public const int TotemEpisodeNum = 16;
    /// <summary>
    /// Номер эпизода с квестами.
    /// </summary>
    public const int SmallQuestEpisodeNum = 17;
    /// <summary>
    /// Номер эпизода с перековкой.
    /// </summary>
    public const int BigQuestEpisodeNum = 13;
    /// <summary>
    /// Экземпляр объекта-хранилища уровней.
    /// </summary>
    static LevelsStorage _instance = null;
    /// <summary>
    /// Массив, по которому доступны id эпизодов.
    /// </summary>
    private List<int> _storageEpisodeId;
    /// <summary>
    /// Структура, в которой хранятся номера уровней и их флаги завершенности.
    /// </summary>
    private IList<IDictionary<string, LevelAddInfo>> _storage;
    /// <summary>
    /// Структура, в которой хранятся нормальные индексы.
    /// </summary>
    private IList<IDictionary<int, int>> _fakeIndexes;
    /// <summary>
    /// These lists are parallel to _storage: entry e belongs to the episode at position e, so they
    /// must be grown and replaced together with it.
    /// </summary>
    private List<string> _episodeComments;
    private List<List<Chest>> _chests;
    private List<List<Quest>> _quests;
    private List<List<MapRegion>> _mapRegions;
    private List<int> questEpisodes;
    /// <summary>
    /// Storage positions of the episodes that form the main pack, in play order;
    /// GetLastCompletedLevel walks them in this order and GetPackEpisodeIndex reports a 1-based
    /// position in it.
    /// </summary>
    private int[] PackEpisodes = new int[] { 0, 1, 2, 14, 3, 4 };
    #endregion

    #region Public instance properties
    /// <summary>
    /// Возвращает инстанс хранилища уровней.
    /// </summary>
    public static LevelsStorage Instance
    {
        get {
            // Lazy creation on first access, which also performs the load from Resources.
            if (_instance == null) {
                _instance = new LevelsStorage();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Возвращает массив доступных эпизодов.
    /// </summary>
    public List<int> StorageEpisodeId {
        get {
            return _storageEpisodeId;
        }
    }

    /// <summary>
    /// Возвращает количество эпизодов.
    /// </summary>
    public int EpisodeCount {
        get {
            // Counts level dictionaries, so it is the number of episode positions, not the number
            // of distinct episode ids.
            return _storage.Count;
        }
    }

    public int GetPackEpisodeIndex(int episode) {
        // Example: with the array {0, 1, 2, 14, 3, 4}, episode 14 gives 4 and episode 5 gives -1.
        if (PackEpisodes.Contains(episode))
            return System.Array.IndexOf(PackEpisodes, episode) + 1;
        return -1;
    }
    /// <summary>
    /// Возвращает количество пройденных эпизодов.
    /// </summary>
    public int CompletedEpisodesCount() {
        // Empty episodes count as completed here, because IsEpisodeCompleted compares 0 against 0.
        int res = 0;
        for (int e = 0; e < EpisodeCount; e++) {
            if (IsEpisodeCompleted(e)) {
                res++;
            }
        }
        return res;
    }
    #endregion

    /// <summary>
    /// Добавляет эпизод.
    /// </summary>
    /// <param name="_episodeId">id эпизода.</param>
    public int AddEpisode(int _episodeId) {
        // Grows the level, id, chest, quest, map and comment lists together so the new episode's
        // data shares one position; the returned value is that position.
        _storage.Add(new Dictionary<string, LevelAddInfo>());
        _storageEpisodeId.Add(_episodeId);
        _fakeIndexes.Add(new Dictionary<int, int>());
        _chests.Add(new List<Chest>());
        _quests.Add(new List<Quest>());
        _mapRegions.Add(new List<MapRegion>());
        _episodeComments.Add(string.Empty);

        return _storage.Count - 1;
    }

    /// <summary>
    /// Удаляет эпизод.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    public void RemoveEpisode(int episode) {
        // Out-of-range positions are ignored; the parallel lists lose the same position.
        if (episode >= 0 && episode < _storage.Count) {
            _storage.RemoveAt(episode);
            _storageEpisodeId.RemoveAt(episode);
            _fakeIndexes.RemoveAt(episode);
            _chests.RemoveAt(episode);
            _quests.RemoveAt(episode);
            _mapRegions.RemoveAt(episode);
            _episodeComments.RemoveAt(episode);
        }
    }

    public bool IsQuestEpisode(int episodeNum) {
        // Compares against the episode numbers in questEpisodes, not against ids from
        // StorageEpisodeId.
        return questEpisodes.Contains(episodeNum);
    }

    /// <summary>
    /// Определяет, пройден ли эпизод.
    /// </summary>
    /// <param name="episodeNum">Индекс эпизода.</param>
    public bool IsEpisodeCompleted(int episodeNum) {
        // An episode with no levels, or a position outside the storage, gives 0 >= 0 and counts as
        // completed; hidden levels are counted on both sides.
        return CompletedLevelCount(episodeNum) >= LevelCount(episodeNum);
    }

    /// <summary>
    /// Возвращает id первого непройденного уровня
    /// </summary>
    public string GetLastCompletedLevel() {
        // Episodes are visited in PackEpisodes order and their values are used as storage
        // positions; the first unfinished one decides the result.
        foreach (int episode in PackEpisodes) {
            if (!IsEpisodeCompleted(episode)) {
                int completedLevels = CompletedLevelCount(episode);
                // Assumes levels are finished in order: with 3 of 10 completed, the id at position
                // 3 (the fourth level) is returned, even if the completed ones were not the first
                // three.
                return GetLevelId(episode, completedLevels);
            }
        }

        // Если все пройдено, возвращаем последний уровень
        int lastPackEpisode = PackEpisodes.Last();
        // If the last pack episode holds no levels, the position is -1 and ElementAt throws.
        return GetLevelId(lastPackEpisode, LevelCount(lastPackEpisode) - 1);
    }

    /// <summary>
    /// Возвращает количество уровней в эпизоде.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    public int LevelCount(int episode) {
        // Out-of-range positions yield 0 rather than throwing, which the loops in
        // CompletedLevelCount and GetEpisodeStars rely on.
        if (episode >= 0 && episode < _storage.Count) {
            return _storage[episode].Count;
        }

        return 0;
    }

    /// <summary>
    /// Возвращает количество уровней в эпизоде (без скрытых).
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    public int LevelCountNoHidden(int episode) {
        if (episode >= 0 && episode < _storage.Count) {
            // Counts only entries whose Hidden flag is false; the order of entries does not matter
            // here.
            return _storage[episode].Where(val => val.Value.Hidden == false).Count();
        }

        return 0;
    }

    /// <summary>
    /// Возвращает количество пройденных уровней в эпизоде.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    /// <returns></returns>
    public int CompletedLevelCount(int episode) {
        int res = 0;
        // GetLevelId walks the dictionary with ElementAt on each step, so the loop's cost grows
        // with the square of the level count.
        for (int level = 0; level < LevelCount(episode); level++) {
            string id = GetLevelId(episode, level);
            // Completion is looked up by level id, so renaming a level id detaches it from the
            // player's recorded progress.
            if (GameStateManager.Instance.IsCompleted(id)) {
                res++;
            }
        }
        return res;
    }
        
    /// <summary>
    /// Добавляет уровень.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    /// <param name="id">Имя уровня.</param>
    public void AddLevel(int episode, string id) {
        if (episode >= 0 && episode < _storage.Count) {
            // Dictionary.Add throws if the id already exists in this episode; the new level starts
            // with default LevelAddInfo settings.
            _storage[episode].Add(id, new LevelAddInfo());
        }
    }

    /// <summary>
    /// Удаляет уровень.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    /// <param name="id">Имя уровня.</param>
    public void RemoveLevel(int episode, string id) {
        // Only removes when present; removing shifts the positions of all later levels, while fake
        // indexes are built only during Load.
        if (episode >= 0 
            && episode < _storage.Count 
            && _storage[episode].ContainsKey(id)) {
            _storage[episode].Remove(id);
        }
    }

    /// <summary>
    /// Возвращает id уровня.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="level">Номер уровня.</param>
    /// <returns>Id уровня.</returns>
    public string GetLevelId(int episode, int level) {
        // The position is counted in the dictionary's enumeration order via ElementAt; an
        // out-of-range episode or level throws.
        return _storage[episode].ElementAt(level).Key;
    }

    /// <summary>
    /// Двигает уровень вперед.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="level">Номер уровня.</param>
    public bool MoveLevelUp(int episode, int level) {
        // "Up" moves toward the end of the episode; the last level cannot move, so false is
        // returned without changes.
        if (level >= (_storage[episode].Count - 1)) {
            return false;
        }
        SwapLevels(episode, level, level + 1);
        return true;
    }

    /// <summary>
    /// Двигает уровень назад.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="level">Номер уровня.</param>
    public bool MoveLevelDown(int episode, int level) {
        // "Down" moves toward the start; position 0 cannot move.
        if (level == 0) {
            return false;
        }
        SwapLevels(episode, level, level - 1);
        return true;
    }

    /// <summary>
    /// Меняет местами два уровня.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="lev1">Номер первого уровня.</param>
    /// <param name="lev2">Номер второго уровня.</param>
    private void SwapLevels(int episode, int lev1, int lev2) {
        // A dictionary has no positional swap, so the entries are copied to a list and swapped
        // there, and a new dictionary is built from the list to carry the new order.
        List<KeyValuePair<string, LevelAddInfo>> list = _storage[episode].ToList();
        KeyValuePair<string, LevelAddInfo> temp = list[lev1];
        list[lev1] = list[lev2];
        list[lev2] = temp;
        _storage[episode].Clear();
        // The rebuilt dictionary replaces the old one in _storage; the Clear before it empties the
        // old object, so any reference to it held elsewhere sees no levels.
        _storage[episode] = list.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    /// <summary>
    /// Апдейтит пару эпизод/уровень на основе имени уровня.
    /// </summary>
    /// <param name="levelId">Имя уровня.</param>
    /// <param name="episode">Неапдейтнутый номер эпизода.</param>
    /// <param name="level">Неапдейтнутый номер уровня.</param>
    public void GetLevelParametersById(string levelId, ref int episode, ref int level) {
        // Expects ids made of three characters, the episode position, an underscore, then the
        // rest: for "abc7_12" the underscore is at 4, Substring(3, 1) gives "7" and episode
        // becomes 7. An id without an underscore, or without digits there, makes Substring or
        // int.Parse throw.
        int ind = levelId.IndexOf("_");
        episode = int.Parse(levelId.Substring(3, ind - 3));
        // The level is the id's position among the episode's keys, or -1 if the id is not in that
        // episode; the number after the underscore is not used.
        level = _storage[episode].Keys.ToList().IndexOf(levelId);
    }

    /// <summary>
    /// Возвращает опции уровня по id.
    /// </summary>
    /// <param name="levelId">Id уровня.</param>
    /// <returns>Опции уровня.</returns>
    public LevelAddInfo GetLevelAddInfo(string levelId) {
        // TryGetValue gives the default value, null, when the id is missing.
        LevelAddInfo lv;
        int ep = -1;
        int level = -1;
        GetLevelParametersById(levelId, ref ep, ref level);
        // The episode position comes from the id text, not from a search, so an id stored under a
        // different episode than its digits name is not found.
        _storage[ep].TryGetValue(levelId, out lv);
        return lv;
    }

    /// <summary>
    /// Возвращает опции уровня.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="level">Номер уровня.</param>
    /// <returns>Опции уровня.</returns>
    public LevelAddInfo GetLevelAddInfo(int episode, int level)
    {
        // Converts the positions to an id and back, so this overload depends on the id format
        // parsed by GetLevelParametersById.
        return GetLevelAddInfo(GetLevelId(episode, level));
    }

    /// <summary>
    /// Получает тип уровня по индексам.
    /// </summary>
    /// <param name="episode">Индекс эпизода.</param>
    /// <param name="level">Индекс уровня.</param>
    /// <returns>Тип уровня.</returns>
    public LevelType GetLevelType(int episode, int level) {
        // Type is stored as an int and cast to LevelType without a range check.
        return (LevelType)GetLevelAddInfo(episode, level).Type;
    }

    /// <summary>
    /// Получает тип уровня по имени.
    /// </summary>
    /// <param name="levelId">Имя уровня.</param>
    /// <returns>Тип уровня.</returns>
    public LevelType GetLevelType(string levelId) {
        return (LevelType)GetLevelAddInfo(levelId).Type;
    }
    /// <summary>
    /// Style comes from the same stored settings as Type and is cast the same way.
    /// </summary>
    public LevelStyle GetLevelStyle(string levelId) {
        return (LevelStyle)GetLevelAddInfo(levelId).Style;
    }

    /// <summary>
    /// Устанавливает для уровня настройки.
    /// </summary>
    /// <param name="type">Тип уровня.</param>
    /// <param name="style">Стиль уровня.</param>
    /// <param name="crystal">Количество Кристалов.</param>
    /// <param name="levelId">Имя уровня.</param>
    /// <param name="minScore">Бронзовая награда.</param>
    /// <param name="medScore">Серебряная награда.</param>
    /// <param name="maxScore">Золотая награда.</param>
    /// <param name="hidden">Скрытый.</param>
    public void SetAddInfoForLevel(int type,
                                   int style,
                                   int crystal,
                                   string levelId,
                                   int minScore,
                                   int medScore,
                                   int maxScore,
                                   bool hidden) {
        int episode = -1;
        int level = -1;
        // Episode and position are recovered from the id text.
        GetLevelParametersById(levelId, ref episode, ref level);
        // Ids whose episode part falls outside the storage are ignored.
        if (episode >= 0 && episode < _storage.Count) {
            // Matches against the id at the found position, which is levelId itself when the id is
            // present in the episode.
            KeyValuePair<string, LevelAddInfo> source 
                = _storage[episode].FirstOrDefault(key => key.Key == GetLevelId(episode, level));
            LevelAddInfo levelAddInfo = source.Value;
            levelAddInfo.Type = type;
            levelAddInfo.Style = style;
            levelAddInfo.Crystal = crystal;
            levelAddInfo.OneStar = minScore;
            levelAddInfo.TwoStar = medScore;
            levelAddInfo.ThreeStar = maxScore;
            levelAddInfo.Hidden = hidden;
            // Removal through the collection interface matches both key and value; the updated
            // settings are then added back under the same key.
            _storage[episode].Remove(source);
            _storage[episode].Add(source.Key, levelAddInfo);
        }
    }
    #region Получение количества звësзд на уровне
    /// <summary>
    /// Выводит количество звезд на уровне по его номеру, с учетом его типа.
    /// </summary>
    /// <param name="episode">Номер эпизода.</param>
    /// <param name="level">Номер уровня.</param>
    /// <returns>Количество звезд.</returns>
    public int GetStarsByIndex(int episode, int level)
    {
        // Goes through the id so both overloads apply the same type-dependent rules.
        string levelId = GetLevelId(episode, level);
        return GetStarsByLevelId(levelId);
    }

    /// <summary>
    /// Выводит количество звезд на уровне по его имени, с учетом его типа.
    /// </summary>
    /// <param name="levelId">Имя уровня.</param>
    /// <returns>Количество звезд.</returns>
    public int GetStarsByLevelId(string levelId)
    {
        // Best results are read from PlayerPrefs under "BestResult_" plus the id; an unplayed
        // level reads 0.
        int bestResult = PlayerPrefs.GetInt("BestResult_" + levelId, 0);
        LevelAddInfo lvl = GetLevelAddInfo(levelId);
        LevelType type = GetLevelType(levelId);
        // Normal levels rank higher scores as better. With the load defaults 5000/10000/20000, a
        // best of 12000 gives 2 stars and 4000 gives 0.
        if (type == LevelType.Standart)
        {
            if (bestResult >= lvl.ThreeStar) return 3;
            else if (bestResult >= lvl.TwoStar) return 2;
            else if (bestResult >= lvl.OneStar) return 1;
            else return 0;
        }
        else
        {
            // Other types rank lower results as better and treat 0 as not played, and any nonzero
            // result earns at least one star. With ThreeStar 60 and TwoStar 90, a result of 75
            // gives 2 and 120 gives 1; OneStar is not used.
            if (bestResult == 0) return 0;
            else if (bestResult <= lvl.ThreeStar) return 3;
            else if (bestResult <= lvl.TwoStar) return 2;
            else return 1;
            
        }
    }

    /// <summary>
    /// Вернуть количество очков всех уровней эпизода.
    /// </summary>
    /// <param name="episodeID">ID эпизода.</param>
    public int GetEpisodeStars(int episodeID)
    {
        // Sums over every level position, hidden ones included; an out-of-range episode gives 0.
        int numOfLevels = LevelCount(episodeID);
        string currentLevelId = string.Empty;
        int stars = 0;

        for (int i = 0; i < numOfLevels; i++)
        {
            currentLevelId = GetLevelId(episodeID, i);
            stars += GetStarsByLevelId(currentLevelId);
        }

        return stars;
    }
    #endregion

    /// <summary>
    /// Возвращает, собран ли трехзвездочный клад.
    /// </summary>
    public bool GetThreeStarsChestGot(int episodeID) {
        // Keyed by the value passed in; only a stored 1 counts as collected.
        return PlayerPrefs.GetInt("ThreeStarsChestGot" + episodeID, 0) == 1;
    }

    /// <summary>
    /// Сохранить, что трехзвездочный клад собран.
    /// </summary>
    public void SetThreeStarsChestGot(int episodeID) {
        // Once set, the flag stays; nothing in this class clears it.
        PlayerPrefs.SetInt("ThreeStarsChestGot" + episodeID, 1);
    }

    #region Chests
    public List<Chest> GetChestsForEpisode(int episode) {
        // Returns the live list, so changes the caller makes are kept and later written by Save.
        return _chests[episode];
    }

    public void SetChestsForEpisode(int episode, List<Chest> newChests) {
        // Replaces the whole list at this episode position, which must already exist.
        _chests[episode] = newChests;
    }

    public int GetNextUncompletedChestIndex(int episode, int level) {
        // Chest indexes are compared with visible positions, so the level is converted first.
        level = GetFakeIndex(episode, level);
        // Takes the first match in list order, which is the order read from the file, not the
        // smallest Index; "next" means nearest only while chests are kept sorted by Index.
        Chest targetChest = _chests[episode].FirstOrDefault(c => c.Index >= level && !c.IsReceived);
        // -1 means every chest at or after this position has been received, or the episode has
        // none.
        if (targetChest == null)
            return -1;
        return targetChest.Index;
    }
    public Chest GetChestForIndex(int episode, int index) {
        // Exact match on the visible position; null when no chest sits there.
        index = GetFakeIndex(episode, index);
        return _chests[episode].FirstOrDefault(c => c.Index == index);
    }

    #endregion //Chests

    #region Quests
    public List<Quest> GetQuestsForEpisode(int episode) {
        // Live list, in the same way as GetChestsForEpisode.
        return _quests[episode];
    }

    public void SetQuestsForEpisode(int episode, List<Quest> newQuests) {
        _quests[episode] = newQuests;
    }

    public int GetNextUncompletedQuest(int episode, int level) {
        level = GetFakeIndex(episode, level);
        // Same rule as for chests: the first quest in list order at or after the visible position
        // that is not completed.
        Quest targetQuest = _quests[episode].FirstOrDefault(c => c.Index >= level && !c.IsCompleted);
        if (targetQuest == null)
            return -1;
        return targetQuest.Index;
    }
    public Quest GetQuestForIndex(int episode, int index) {
        index = GetFakeIndex(episode, index);
        // Null when no quest sits at that visible position.
        return _quests[episode].FirstOrDefault(c => c.Index == index);
    }
    #endregion //Quests

    #region Maps
    public List<MapRegion> GetMapRegionsForEpisode(int episode) {
        return _mapRegions[episode];
    }

    public void SetMapRegionsForEpisode(int episode, List<MapRegion> newMapRegions) {
        _mapRegions[episode] = newMapRegions;
    }

    public int GetNextUncompletedMap(int episode, int level) {
        level = GetFakeIndex(episode, level);
        // A map piece counts as unfinished while its State is below Received, which relies
        // on the numeric order of the enum values.
        MapRegion targetMap = _mapRegions[episode].FirstOrDefault(m => m.Index >= level && m.State < AddContentState.Received);
        if (targetMap == null)
            return -1;
        return targetMap.Index;
    }
    public MapRegion GetMapForIndex(int episode, int index) {
        index = GetFakeIndex(episode, index);
        // Null when no map piece sits at that visible position.
        return _mapRegions[episode].FirstOrDefault(m => m.Index == index);
    }

    #endregion //Maps

    #region Episodes Comments
    public string GetCommentForEpisode(int episode) {
        // Indexed by episode position; comments are written out with the episode by Save.
        return _episodeComments[episode];
    }
    public void SetCommentForEpisode(int episode, string comment) {
        _episodeComments[episode] = comment;
    }
    #endregion //Episodes Comments

    #region Fake indexes

    public int GetFakeIndex(int episode, int level) {
        // Starts from level so the input is returned when the episode is out of range.
        int val = level;
        if (episode >= 0 && episode < _storage.Count) {
            // A level missing from the map keeps its own index.
            if (!_fakeIndexes[episode].TryGetValue(level, out val))
                val = level;
        }
        
        return val;
    }

    public int GetFakeIndex(int level) {
        // Uses the episode currently selected in GameStateManager.
        return GetFakeIndex(GameStateManager.Instance.SelectedEpisode, level);
    }

    public int GetFakeIndex() {
        // Uses both the selected episode and the selected level from GameStateManager.
        return GetFakeIndex(GameStateManager.Instance.SelectedEpisode, GameStateManager.Instance.SelectedLevel);
    }

    private void SetFakeIndexesList() {
        // Appends one map per episode position; it runs once, at the end of Load.
        for (int e = 0; e < _storage.Count; e++) {
            _fakeIndexes.Add(new Dictionary<int, int>());
            int realIndex = -1;
            int fakeIndex = -1;
            foreach (KeyValuePair<string, LevelAddInfo> item in _storage[e]) {
                realIndex++;
                // Hidden levels keep the visible position of the last shown level before them.
                // Example: shown, hidden, shown gives 0→0, 1→0, 2→1, and a hidden first level maps
                // to -1.
                if (!item.Value.Hidden)
                    fakeIndex++;
                _fakeIndexes[e].Add(realIndex, fakeIndex);
            }
        }
    }
    #endregion

    #region Load and Save

    /// <summary>
    /// Загружает файл со списком уровней.
    /// </summary>
    public void Load()
    {
        string levels_loaded_json = string.Empty;

        // Загружаем из Resources
        TextAsset _file = Resources.Load(GetFilename(true)) as TextAsset;
        if (_file != null) {
            levels_loaded_json = _file.text;
        }

        // Не удалось загрузить
        if(string.IsNullOrEmpty(levels_loaded_json))
        {
            // Nothing is cleared or built when the asset is missing or empty.
            return;
        }

        _storage.Clear();
        _storageEpisodeId.Clear();
        _fakeIndexes.Clear();
        _chests.Clear();
        _quests.Clear();
        _mapRegions.Clear();
        _episodeComments.Clear();
        if(!string.IsNullOrEmpty(levels_loaded_json))
        {
            // Every element of the "Episodes" array must be an object, since the foreach casts
            // each one to Hashtable.
            Hashtable hash = levels_loaded_json.hashtableFromJson();

            if (hash["Episodes"] != null)
            {
                ArrayList episodesList = hash["Episodes"] as ArrayList;
                if (episodesList != null)
                {
                    int ep = -1;
                    foreach (Hashtable episode in episodesList)
                    {
                        if (episode["EpisodeId"] != null)
                        {
                            _storageEpisodeId.Add(int.Parse(episode["EpisodeId"].ToString()));
                        }

                        _storage.Add(new Dictionary<string, LevelAddInfo>());
                        _chests.Add(new List<Chest>());
                        _quests.Add(new List<Quest>());
                        _mapRegions.Add(new List<MapRegion>());

                        // Position of the episode just added; the levels, chests, quests and maps
                        // below go into that position.
                        ep = _storage.Count - 1;

                        _episodeComments.Add(episode.Contains("Comment") ? episode["Comment"].ToString() : string.Empty);

                        if (episode["Levels"] != null)
                        {
                            ArrayList levelsList = episode["Levels"] as ArrayList;
                            if (levelsList != null)
                            {
                                foreach (Hashtable level in levelsList)
                                {
                                    // Missing numeric fields fall back to defaults, but a present
                                    // value that is not an integer makes int.Parse throw and stops
                                    // the load.
                                    int type = level["Type"] != null ? int.Parse(level["Type"].ToString()) : 0;
                                    int style = level["Style"] != null ? int.Parse(level["Style"].ToString()) : 0;
                                    int crystal = level["Crystal"] != null ? int.Parse(level["Crystal"].ToString()) : 0;
                                    string name = level["Level"] != null ? level["Level"].ToString() : string.Empty;
                                    // Default star thresholds when the file omits them: 5000,
                                    // 10000 and 20000.
                                    int one = level["OneStar"] != null ? int.Parse(level["OneStar"].ToString()) : 5000;
                                    int two = level["TwoStar"] != null ? int.Parse(level["TwoStar"].ToString()) : 10000;
                                    int three = level["ThreeStar"] != null ? int.Parse(level["ThreeStar"].ToString()) : 20000;
                                    bool hidden = level["Hidden"] != null ? bool.Parse(level["Hidden"].ToString()) : false;
                                    LevelAddInfo lvlAddInfo = new LevelAddInfo(type, style, crystal, one, two, three, hidden);
                                    // Level order within the episode follows the order in the
                                    // file; a repeated level name throws on Add.
                                    _storage[ep].Add(name, lvlAddInfo);
                                }
                            }
                        }

                        // Chests
                        if (episode["Chests"] != null)
                        {
                            ArrayList chestsList = episode["Chests"] as ArrayList;
                            if (chestsList != null) {
                                foreach (Hashtable chest in chestsList) {
                                    // Index is a visible level position, as used by the chest
                                    // lookups.
                                    int index = chest["Index"] != null ? int.Parse(chest["Index"].ToString()) : 0;
                                    string id = chest["Id"] != null ? chest["Id"].ToString() : string.Empty;
                                    Chest currentChest = new Chest(index, id);
                                    _chests[ep].Add( currentChest );
                                }
                            }

                        }

                        // Quests
                        if (episode["Quests"] != null) {
                            ArrayList questList = episode["Quests"] as ArrayList;
                            if (questList != null) {
                                foreach (Hashtable unpackedQuest in questList) {
                                    int index = unpackedQuest["Index"] != null ? int.Parse(unpackedQuest["Index"].ToString()) : 0;
                                    string id = unpackedQuest["Id"] != null ? unpackedQuest["Id"].ToString() : string.Empty;
                                    Quest currentQuest = new Quest(index, id);
                                    _quests[ep].Add(currentQuest);
                                }
                            }

                        }

                        // Maps
                        if (episode["Maps"] != null) {
                            ArrayList mapList = episode["Maps"] as ArrayList;
                            if (mapList != null) {
                                foreach (Hashtable unpackedMap in mapList) {
                                    int index = unpackedMap["Index"] != null ? int.Parse(unpackedMap["Index"].ToString()) : 0;
                                    string pieceId = unpackedMap["PieceId"] != null ? unpackedMap["PieceId"].ToString() : string.Empty;
                                    // PieceId names the map piece; CheckForDuplicateMapIds
                                    // compares these values across episodes.
                                    MapRegion currentMapRegion = new MapRegion(index, pieceId);
                                    _mapRegions[ep].Add(currentMapRegion);
                                }
                            }

                        }
                    }
                }
            } 
        }
        // Must follow the loop, since visible positions are derived from the final level order and
        // Hidden flags.
        SetFakeIndexesList();
    }


    /// <summary>
    /// Сохраняет файл со списком уровней.
    /// </summary>
    public void Save()
    {
        Hashtable hash = new Hashtable();
        ArrayList episodes = new ArrayList(); 
        for (int e = 0; e < _storage.Count; e++)
        {
            Hashtable ep = new Hashtable();
            // Needs an episode id for every position; a shorter _storageEpisodeId throws here.
            ep.Add("EpisodeId", _storageEpisodeId[e]);
            ArrayList levels = new ArrayList();
            // Levels are written in the dictionary's enumeration order, which becomes their order
            // on the next Load.
            foreach (KeyValuePair<string, LevelAddInfo> item in _storage[e])
            {
                    Hashtable lvl = new Hashtable();
                    lvl.Add("Level", item.Key);
                    lvl.Add("Type", item.Value.Type);
                    lvl.Add("Style", item.Value.Style);
                    lvl.Add("Crystal", item.Value.Crystal);
                    lvl.Add("OneStar", item.Value.OneStar);
                    lvl.Add("TwoStar", item.Value.TwoStar);
                    lvl.Add("ThreeStar", item.Value.ThreeStar);
                    lvl.Add("Hidden", item.Value.Hidden);
                    levels.Add(lvl);
               
            }
            ep.Add("Levels", levels);

            // Chests
            ArrayList chests = new ArrayList();
            foreach (Chest currentChest in _chests[e]) {
                Hashtable chest = new Hashtable();
                chest.Add( "Index", currentChest.Index );
                chest.Add( "Id", currentChest.Id );
                chests.Add( chest );
            }
            ep.Add("Chests", chests);

            // Quests
            ArrayList quests = new ArrayList();
            foreach (Quest currentQuest in _quests[e]) {
                Hashtable quest = new Hashtable();
                quest.Add("Index", currentQuest.Index);
                quest.Add("Id", currentQuest.Id);
                quests.Add(quest);
            }
            ep.Add("Quests", quests);

            // MapRegions
            ArrayList maps = new ArrayList();
            foreach (MapRegion currentMapRegion in _mapRegions[e]) {
                Hashtable map = new Hashtable();
                map.Add("Index", currentMapRegion.Index);
                map.Add("PieceId", currentMapRegion.PieceId);
                maps.Add(map);
            }
            ep.Add("Maps", maps);

            // Comments
            ep.Add("Comment", _episodeComments[e].ToString() );

            // Add Episode to Array
            episodes.Add(ep);
        }
        hash.Add("Episodes", episodes);

        // The keys mirror those read by Load, so a saved file loads back into the same catalogue.
        string _str = hash.toJson(); 
        // Writes to Application.dataPath plus "/Mahjong/Resources/Storage/levels.txt", which
        // Resources.Load finds as the text asset "Storage/levels"; an existing file is
        // overwritten.
        System.IO.File.WriteAllText(GetFilename(false), _str);
    }
    #endregion //Load and Save

    #region Map Regions sorting
    public Dictionary<string, List<int>> CheckForDuplicateMapIds() {
        // Maps a piece id to the episode positions that hold it, with the scanned episode added
        // last.
        Dictionary<string, List<int>> result = new Dictionary<string, List<int>>();
        List<int> episodesHavingThisId = new List<int>();
        for (int i = 0; i < _mapRegions.Count; i++) {
            foreach (MapRegion region in _mapRegions[i]) {
                string regionId = region.PieceId;
                int currentEpisode = i;
                for (int j = 0; j < _mapRegions.Count; j++) {
                    // Compares PieceId strings exactly, case included.
                    if (j != currentEpisode && _mapRegions[j].ToList().Exists(p => p.PieceId == regionId))
                        episodesHavingThisId.Add(j);
                }
                // Only ids also found in another episode are reported; the shared list is copied
                // into the result, replacing the entry an earlier episode or repeat made, and then
                // cleared for the next region.
                if (episodesHavingThisId.Count > 0) {
                    episodesHavingThisId.Add(currentEpisode);
                    result[regionId] = episodesHavingThisId.ToList();
                    episodesHavingThisId.Clear();                    
                }
            }
        }
        return result;
    }
    #endregion //Map Regions sorting

    #region Private and protected methods
    /// <summary>
    /// Возвращает полное имя файла для записи.
    /// </summary>
    /// <param name="relative">Относительный путь</param>
    /// <returns>Путь к файлу.</returns>
    private string GetFilename(bool relative)
    {
        if (relative)
        {
            // Gives "Storage/levels": relative to Resources and without extension, as
            // Resources.Load expects.
            return string.Format("{0}{1}", GetResourceStoragePath(), RESOURCES_LEVEL_STORAGE_FILENAME);            
        }
        else
        {
            // Absolute file path under the project's asset folder, used only for writing.
            return string.Format("{0}{1}{2}", Application.dataPath, GetFileStoragePath(), LEVEL_STORAGE_FILENAME);
        }

    }
    #endregion
}
