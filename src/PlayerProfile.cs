/*
 * Keeps one player's profile as a lazily created singleton, storing almost every value in
 * PlayerPrefs under fixed or per-episode keys so it survives restarts. Reads fall back to
 * defaults, usually 0, when a key is absent; writes overwrite the stored value. The crystal bonus
 * is stored as a start time plus granted seconds and measured against ConsoleUtils server time.
 * Booster, coin and continue counters are bumped and then reported to AnalyticsController.
 * Adaptive difficulty calls pass straight through to a helper created with the profile.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using BraviNor;

public class PlayerProfile {

    /// <summary>
    /// The first read creates the profile; the setter can replace the shared instance, and later
    /// reads return the replacement.
    /// </summary>
    public static PlayerProfile Instance {
		get {
			if (_instance == null) {
				_instance = new PlayerProfile();
			}
			return _instance;
		}

        set {
            _instance = value;
        }
    }

	/// <summary>
	/// The constructor is private so instances come only through Instance, and it creates the
	/// helper that every adaptive difficulty method forwards to.
	/// </summary>
	private PlayerProfile() {
        ADHelper = new PlayerAdaptiveDifficultyHelper();
	}

    public string UserId {
        // Until a user id has been stored, the device id serves as the user id.
        get { return PlayerPrefs.HasKey("user_id") ? PlayerPrefs.GetString("user_id") : DeviceId; }
        set {
            PlayerPrefs.SetString("user_id", value);
            // Analytics is refreshed after the new id is saved, so it reads the updated value.
            AnalyticsController.Instance.RefreshUserId();
        }
    }

    public string DeviceId {
        get {
            // A lowercase GUID is generated on the first read and persisted, so later reads return
            // the same id.
            if (!PlayerPrefs.HasKey("device_id")) {
                PlayerPrefs.SetString("device_id", Guid.NewGuid().ToString().ToLower());
            }

            return PlayerPrefs.GetString("device_id");
        }
    }

    public bool CrystalBonusTimeActive {
        get {
            // If no start time is stored, no bonus is running, and the timer is not read at all.
            if (!PlayerPrefsUtils.HasDateTime("CrystalsBonusTimeStartTime")) {
                return false;
            }

            return CrystalBonusTimeTimer > 0;
        }
    }

    public int CrystalBonusTimeSeconds {
        get {
            return PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
        }
    }

    /// <summary>
    /// Reading this property has a side effect: when the remaining time is zero or less, both bonus
    /// keys are deleted, so CrystalBonusTimeActive turns false afterwards.
    /// </summary>
    public int CrystalBonusTimeTimer {
        get {
            int secondsGiven = PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
            // Elapsed time is server time minus the stored start, cut to whole seconds; for
            // example, 600 seconds granted with 250 elapsed leaves 350.
            int secondsPassed = (int)(ConsoleUtils.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("CrystalsBonusTimeStartTime")).TotalSeconds;
            int result = secondsGiven - secondsPassed;
            if (result <= 0) {
                DisableCrystalBonusTime();
            }

            return result;
        }
    }

    public void EnableCrystalBonusTime(int seconds) {
        // While a bonus is running, the start time stays the same and the seconds are added; for
        // example, adding 300 to a 600 grant started 250 seconds ago leaves 650. An expired or
        // absent bonus instead restarts from the current server time.
        if (CrystalBonusTimeActive) {
            int oldSeconds = PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
            PlayerPrefs.SetInt("CrystalsBonusTimeSeconds", oldSeconds + seconds);
        } else {            
            PlayerPrefsUtils.SetDateTime("CrystalsBonusTimeStartTime", ConsoleUtils.Instance.ServerTime);
            PlayerPrefs.SetInt("CrystalsBonusTimeSeconds", seconds);
        }
    }

    private void DisableCrystalBonusTime() {
        PlayerPrefsUtils.DeleteDateTime("CrystalsBonusTimeStartTime");
        PlayerPrefs.DeleteKey("CrystalsBonusTimeSeconds");
    }


    /// <summary>
    /// This flag lives only in memory, unlike the PlayerPrefs-backed values, so it resets when the
    /// app restarts.
    /// </summary>
    public bool SessionWithPurchase {
        get;
        set;
    }

    /// <summary>
    /// The private setter means the stored count changes only through IncreasePurchasesCount.
    /// </summary>
    public int PurchasesCount {
        get { return PlayerPrefs.GetInt("PurchasesCount", 0); } 
        private set { PlayerPrefs.SetInt("PurchasesCount", value); }
    }

    public bool IsPlayerWithPurchases {
        get { return PurchasesCount > 0;  }
    }

    public void IncreasePurchasesCount(int sum) {
        PurchasesCount++;
    }
	#region Adaptive Difficult


    public int GetLevelFails(LevelDW levelDW) {
        return ADHelper.GetLevelFails(levelDW);
    }

    public void IncreaseLevelFails(LevelDW levelDW) {
        ADHelper.IncreaseLevelFails(levelDW);
    }

    public void ResetLevelFails(LevelDW levelDW) {
        ADHelper.ResetLevelFails(levelDW);
    }

    public AdaptiveDifficultyReport GetAdaptiveDifficult(EpisodeDW episodeDW, LevelDW levelDW, int baseDifficult, int maxDifficult) {
        return ADHelper.GetAdaptiveDifficult(episodeDW, levelDW, baseDifficult, maxDifficult);
    }

    /// <summary>
    /// The helper is assigned in the constructor, so the forwarding methods above always have a
    /// helper to call.
    /// </summary>
    private PlayerAdaptiveDifficultyHelper ADHelper;
	#endregion

	#region Boosters

    /// <summary>
    /// Each booster type has a total key and a per-episode key made of the same prefix plus "_E_"
    /// and the episode id. Types not listed read as 0.
    /// </summary>
    public int GetBoosterUsedTotal(BoosterType boosterType) {
        string key = null;
        switch (boosterType) {
            case BoosterType.Reverse:
                key = "RBU";
                break;
            case BoosterType.Hammer:
                key = "HBU";
                break;
            case BoosterType.Shuffle:
                key = "SBU";
                break;
            case BoosterType.Magnet:
                key = "MBU";
                break;
            default:
                return 0;
        }
        return PlayerPrefs.GetInt(key, 0);
    }

    public int GetBoosterUsedEpisode(BoosterType boosterType, EpisodeDW episode) {
        string key = null;
        switch (boosterType) {
            case BoosterType.Reverse:
                key = "RBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Hammer:
                key = "HBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Shuffle:
                key = "SBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Magnet:
                key = "MBU_E_" + episode.EpisodeId;
                break;
            default:
                return 0;
        }
        return PlayerPrefs.GetInt(key, 0);
    }

    /// <summary>
    /// Counts one use toward both the lifetime total and the episode tally. Types not listed return
    /// early, so nothing is stored or reported for them.
    /// </summary>
    public void IncreaseBoosterUsed( EpisodeDW episode, LevelDW level, BoosterType boosterType) {
        string totalUsedKey = null;
        string episodeUsedKey = null;
        switch (boosterType) {
                case BoosterType.Reverse:
                totalUsedKey = "RBU";
                episodeUsedKey = "RBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Hammer:
                totalUsedKey = "HBU";
                episodeUsedKey = "HBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Shuffle:
                totalUsedKey = "SBU";
                episodeUsedKey = "SBU_E_" + episode.EpisodeId;
                break;
            case BoosterType.Magnet:
                totalUsedKey = "MBU";
                episodeUsedKey = "MBU_E_" + episode.EpisodeId;
                break;
            default:
                return;
        }

        // The new values are built by reading through the getters, so the key strings here must
        // match theirs exactly or the counts will drift apart.
        PlayerPrefs.SetInt(totalUsedKey, GetBoosterUsedTotal(boosterType) + 1);
        PlayerPrefs.SetInt(episodeUsedKey, GetBoosterUsedEpisode(boosterType, episode) + 1);
        AnalyticsController.Instance.RegisterBoosterUsed(episode, level, boosterType);
    }

    public int GetBoosterReceivedEpisode(BoosterType boosterType, EpisodeDW episode) {
        string key = null;
        switch (boosterType) {
            case BoosterType.Reverse:
                key = "RBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Hammer:
                key = "HBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Shuffle:
                key = "SBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Magnet:
                key = "MBR_E_" + episode.EpisodeId;
                break;
            default:
                return 0;
        }
        return PlayerPrefs.GetInt(key, 0);
    }

    /// <summary>
    /// Credits the episode LevelsStorage reports as current.
    /// </summary>
    public void IncreaseBoosterReceived( BoosterType boosterType, ResourceReceiveSource source, int count) {
        EpisodeDW episode = LevelsStorage.Instance.GetCurrentEpisode();
        IncreaseBoosterReceived(episode, boosterType, source, count);
    }

    public void IncreaseBoosterReceived(EpisodeDW episode, BoosterType boosterType, ResourceReceiveSource source, int count) {
        // With no episode, the method returns at once, so neither the tally nor analytics is
        // updated.
        if (episode == null) {
            return;
        }

        string key = null;
        switch (boosterType) {
            case BoosterType.Reverse:
                key = "RBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Hammer:
                key = "HBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Shuffle:
                key = "SBR_E_" + episode.EpisodeId;
                break;
            case BoosterType.Magnet:
                key = "MBR_E_" + episode.EpisodeId;
                break;
            default:
                return;
        }

        // The count is added as given, so a grant of several boosters raises the tally by that
        // amount; for example, 2 stored plus 3 received stores 5.
        PlayerPrefs.SetInt(key, GetBoosterReceivedEpisode(boosterType, episode) + count);
        AnalyticsController.Instance.RegisterBoosterReceived( boosterType, source, count);
    }

    #endregion

    #region Money

    public int GetCoinsSpentEpisode(EpisodeDW episode) {
        return PlayerPrefs.GetInt("CoinsS_E_" + episode.EpisodeId, 0);
    }

    /// <summary>
    /// Spending is charged to the current episode; when there is none, the overload below records
    /// nothing.
    /// </summary>
    public void IncreaseCoinsSpent(CoinsSpentTarget target, int count) {
        EpisodeDW episode = LevelsStorage.Instance.GetCurrentEpisode();
        IncreaseCoinsSpent(episode, target, count);
    }

    public void IncreaseCoinsSpent(EpisodeDW episode, CoinsSpentTarget target, int count) {
        if (episode == null) {
            return;
        }

        // The stored per-episode sum grows by count, and analytics receives the target and count,
        // not the new total.
        PlayerPrefs.SetInt("CoinsS_E_" + episode.EpisodeId, GetCoinsSpentEpisode(episode) + count);
        AnalyticsController.Instance.RegisterCoinsSpent( target, count);
    }

    public int GetCoinsReceivedEpisode(EpisodeDW episode) {
        return PlayerPrefs.GetInt("CoinsR_E_" + episode.EpisodeId, 0);
    }

    public void IncreaseCoinsReceived( ResourceReceiveSource source, int count) {
        EpisodeDW episode = LevelsStorage.Instance.GetCurrentEpisode();
        IncreaseCoinsReceived(episode, source, count);
    }

    public void IncreaseCoinsReceived(EpisodeDW episode, ResourceReceiveSource source, int count) {
        if (episode == null) {
            return;
        }

        PlayerPrefs.SetInt("CoinsR_E_" + episode.EpisodeId, GetCoinsReceivedEpisode(episode) + count);
        AnalyticsController.Instance.RegisterCoinsReceived(source, count);
    }

    #endregion

    #region Continue

    public int GetContinueUsedEpisode(EpisodeDW episode) {
        return PlayerPrefs.GetInt("ContU_E_" + episode.EpisodeId, 0);
    }

    /// <summary>
    /// Each continue adds exactly one to the episode's tally before it is reported together with
    /// the level.
    /// </summary>
    public void IncreaseContinueUsed(EpisodeDW episode, LevelDW level) {
        PlayerPrefs.SetInt("ContU_E_" + episode.EpisodeId, GetContinueUsedEpisode(episode) + 1);
        AnalyticsController.Instance.RegisterContinueUsed( episode, level);
    }
    #endregion

    #region Totems

    /// <summary>
    /// The setter stores whatever it is given, so callers raise the spin count themselves by
    /// reading the value and writing it back.
    /// </summary>
    public int TotemsTotalSpinsDone {
        get { return PlayerPrefs.GetInt("TotemSpinsMade", 0); }
        set { PlayerPrefs.SetInt("TotemSpinsMade", value); }
    }

    #endregion

    /// <summary>
    /// Backing field for Instance; it stays null until the first read or an explicit assignment.
    /// </summary>
    private static PlayerProfile _instance = null;


}
