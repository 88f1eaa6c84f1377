/*
 * Holds level-completion progress and per-episode star counts in one lazily created shared
 * instance. Completed level ids live in a list that is loaded from and written back to a single
 * preferences entry. The selected episode and level are read and written straight through
 * preferences on every access. Star counts are pulled from LevelsStorage whenever progress
 * changes, and ClearProgress wipes all preferences, resets the flags and reloads the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStateManager {
    private IList<string> _levelsCompleted;

    public bool liveBuyShow;
    public bool OpenAfterBonusTutorial;
    public MapPiece MapPiece;
    public bool showPackPopup;
    public bool isBonusEpisode;
    public bool isTotemEpisode;
    public bool passedToNextLevel;
    public bool passedToNextDelay;
    public bool openingNewEpisode;
    public bool passedQuest;

    /// <summary>
    /// Sized once from LevelsStorage's episode count; field initializers run before the constructor
    /// body, so the array exists when stars are first filled.
    /// </summary>
    public int[] _starsEpisode = new int[LevelsStorage.Instance.EpisodeCount];
    
    private static GameStateManager _instance = null;

    private GameStateManager() {
        // Passing 100 refreshes every episode rather than a single one.
        ChangeStarsEpisode(100);
        _levelsCompleted = new List<string>();
        Load();
    }

    public static GameStateManager Instance {
        get {
            if (null == _instance) {
                _instance = new GameStateManager();
            }

            return _instance;
        }
    }

    public int SelectedEpisode {
        get { return PlayerPrefs.GetInt("SelectedEpisode", 0); }
        set { PlayerPrefs.SetInt("SelectedEpisode", value); }
    }

    public int SelectedLevel {
        get { return PlayerPrefs.GetInt("SelectedLevel", 0); }
        set { PlayerPrefs.SetInt("SelectedLevel", value); }
    }

    public IList<string> CompletedLevels {
        get { return _levelsCompleted; }
    }

    public int[] EpisodeStars {
        get {
            return _starsEpisode;
        }
    }

    /// <summary>
    /// Values below 100 refresh only that episode index, and 100 or more refresh every entry. For
    /// example, 3 updates only _starsEpisode[3], while 100 loops over the whole array.
    /// </summary>
    public void ChangeStarsEpisode(int num_episode) {
        if (num_episode < 100)
        {
            _starsEpisode[num_episode] = LevelsStorage.Instance.GetEpisodeStars(num_episode);
        } else
        {
            for (int i = 0; i < _starsEpisode.Length; i++)
            {
                _starsEpisode[i] = LevelsStorage.Instance.GetEpisodeStars(i);
            }
        }
    }

    public bool IsCompleted(string id) {
        return _levelsCompleted.Contains(id);
    }

    public void SetLevelCompleted(string id) {
        // A repeated id returns early, so stars are not recomputed and nothing is written.
        if (_levelsCompleted.Contains(id)) {
            return;
        }

        _levelsCompleted.Add(id);

        ChangeStarsEpisode(100);
        Save();
    }

    private void Load() {
        if (!PlayerPrefs.HasKey("GameState")) {
            return;
        }

        string str = PlayerPrefs.GetString("GameState");
        if (string.IsNullOrEmpty(str)) {
            return;
        }

        // The stored value is JSON wrapped by BinarySerializer, so it is unwrapped before parsing,
        // mirroring Save.
        str = BinarySerializer.Deserialize<string>(str);

        if (!string.IsNullOrEmpty(str)) {
            Hashtable ht = str.hashtableFromJson();
            ArrayList levels = ht["LevelsCompleted"] as ArrayList;
            // If the key is absent, the list keeps whatever it already held.
            if (null != levels) {
                _levelsCompleted.Clear();
                foreach (Hashtable levelInfo in levels) {
                    _levelsCompleted.Add(levelInfo["id"].ToString());
                }
            }
        }
    }

    private void Save() {
        Hashtable ht = new Hashtable();
        ArrayList levels = new ArrayList();
        foreach (string levelId in _levelsCompleted) {
            Hashtable level = new Hashtable();
            level.Add("id", levelId);
            levels.Add(level);
        }

        ht.Add("LevelsCompleted", levels);

        // Produces {"LevelsCompleted":[{"id":...}]}, the shape Load reads back.
        string str = ht.toJson();
        str = BinarySerializer.Serialize(str);

        PlayerPrefs.SetString("GameState", str);
        PlayerPrefs.Save();
    }

    public void ClearProgress() {
        // Removes every preference key, so SelectedEpisode and SelectedLevel read back as 0
        // afterwards.
        PlayerPrefs.DeleteAll();
        
        _levelsCompleted.Clear();
        PlayerPrefs.Save();

        PlayerData.Instance.SetInitialValues();

        _levelsCompleted = new List<string>();

        ChangeStarsEpisode(100);

        liveBuyShow = false;
        passedQuest = false;
        OpenAfterBonusTutorial = false;
        MapPiece = null;
        showPackPopup = false;
        isBonusEpisode = false;
        isTotemEpisode = false;
        passedToNextLevel = false;
        passedToNextDelay = false;
        openingNewEpisode= false;

        // Audio is restarted before the Main scene is loaded again.
        Singleton<AudioController>.Instance.Start();

        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }
}
