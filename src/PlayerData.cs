/*
 * Keeps the player's resources, options and timed bonuses in memory and on the device. The
 * singleton loads saved values, or the build's start values, once. Each setter writes PlayerPrefs,
 * adds the change to a running delta key, saves and fires its Action so listeners can redraw.
 * Bonus packs from the server config add to several counters at once through those same setters.
 * Crystal bonus time and the double-reward window are not counters: each is a start timestamp
 * compared with server time. Level failure counts live only in PlayerPrefs, under one key per
 * level id.
 */
using System;
using UnityEngine;

public class PlayerData
{
    /// <summary>
    /// Change callbacks fired by the matching setters after the new value is saved; each is
    /// null-checked, so none need be assigned, and += lets several listeners share one.
    /// </summary>
    public Action UpdateZoomActive, UpdateCoinsCount, UpdateReverseBonusCount, UpdateMagnetBonusCount,
                                                       UpdateHammerBonusCount, UpdateShuffleBonusCount,
                                                       UpdateSpinsCount,       UpdateCrystalsCount;

    private static PlayerData _instance = null;

    private const string    DefaultPieceId = "Map24";

    private bool            _isDisabledAds = false;

    private int             _crystalCount = 0;

    /// <summary>
    /// In-memory copies of the saved counters; getters never touch PlayerPrefs, so keys changed
    /// elsewhere are not seen until SetInitialValues runs again.
    /// </summary>
    private int             _spinsCount = 0,
                            _coinsCount = 0, 
                            _reverseBonusCount = 0, 
                            _magnetBonusCount = 0, 
                            _hammerBonusCount = 0, 
                            _shuffleBonusCount = 0;

    private bool            _isNotificationsEnabled = true, 
                            _soundActive = true,
                            _musicActive = true,
                            _zoomActive = true;

                            

    public PlayerData()
    {
        SetInitialValues();
    }

    /// <summary>
    /// Created lazily on first read without a lock; construction runs SetInitialValues, so
    /// BuildConfigurator and WindowManager must be usable by then.
    /// </summary>
    public static PlayerData Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new PlayerData();
            }
            return _instance;
        }
    }

    public string UserId
    {
        get
        {
            // Falls back to DeviceId until a user id has been stored.
            return (PlayerPrefs.HasKey("user_id"))? PlayerPrefs.GetString("user_id") : DeviceId;
        }

        set
        {
            PlayerPrefs.SetString("user_id", value);
        }
    }

    public string DeviceId
    {
        get
        {
            // A lowercase GUID is generated on the first read and saved, so later reads return the
            // same value.
            if(!PlayerPrefs.HasKey("device_id"))
            {
                PlayerPrefs.SetString("device_id", Guid.NewGuid().ToString().ToLower());
            }
            return PlayerPrefs.GetString("device_id");
        }
    }

    public  int DaysFromFirstLaunch
    {
        get
        {
            var beginDayTime = PlayerPrefsUtils.GetDateTime(Bravinor.ConsoleUtils.Instance.firstLaunchDatePrefsKey);
            var curDayTime = Bravinor.ConsoleUtils.Instance.ServerTime;
            // Both times are cut to midnight first, so this counts calendar-day changes: a first
            // launch at 23:50 and a server time of 00:10 the next day gives 1.
            return (int)((new DateTime(curDayTime.Year, curDayTime.Month, curDayTime.Day) -
                          new DateTime(beginDayTime.Year, beginDayTime.Month, beginDayTime.Day)).TotalDays);
        }
    }

    public bool IsDisabledAds
    {
        get
        {
            return _isDisabledAds;
        }
        set
        {
            _isDisabledAds = value;
            PlayerPrefs.SetInt("IDA", _isDisabledAds? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public int CrystalsCount
    {
        get
        {
            return _crystalCount;
        }
        set
        {
            // The delta key accumulates every change: crystals at 5 set to 8 adds 3, then set to 6
            // adds -2, leaving a net 1 on top of whatever was stored before.
            int delta = value - _crystalCount;
            _crystalCount = value;
            PlayerPrefs.SetInt("CrystalsCount", _crystalCount);
            PlayerPrefs.SetInt("CrystalsDelta", PlayerPrefs.GetInt("CrystalsDelta", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateCrystalsCount != null)
            {
                UpdateCrystalsCount();
            }
        }
    }

    public bool CrystalBonusTimeActive
    {
        get
        {
            if (!PlayerPrefsUtils.HasDateTime("CrystalsBonusTimeStartTime"))
                return false;
            // Reading this can clear the bonus, since the helper deletes both keys once no time is
            // left.
            return (CrystalBonusTimeLeft() > 0);
        }
    }

    public int CrystalBonusTimeTimer
    {
        get
        {
            // Remaining seconds, zero or negative once expired; unlike the active check, it does
            // not test for the start key first.
            return CrystalBonusTimeLeft();
        }
    }

    public bool CrystalDoubleRewardActive
    {
        get
        {
            // Any positive time left counts; a window never activated gives minus one second, so
            // this reads false.
            return (CrystalDoubleRewardTimeLeft().TotalHours > 0);
        }

        set
        {
            // Setting true stamps the current server time, restarting the full window even if one
            // is running; setting false changes nothing and only logs.
            if(value)
            {
                PlayerPrefsUtils.SetDateTime("CrystalsDoubleBonusActivated", Bravinor.ConsoleUtils.Instance.ServerTime);
            }
            else
            {
                Debug.Log("IS THERE ANY MISTAKE???");
            }
        }
    }

    public int SpinsCount
    {
        get
        {
            return _spinsCount;
        }
        set
        {
            int delta = value - _spinsCount;
            _spinsCount = value;
            PlayerPrefs.SetInt("TotemSpinsCount", _spinsCount);
            PlayerPrefs.SetInt("TotemSpinsDelta", PlayerPrefs.GetInt("TotemSpinsDelta", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateSpinsCount != null)
            {
                UpdateSpinsCount();
            }
        }
    }

    public int CoinsCount
    {
        get
        {
            return _coinsCount;
        }
        set
        {
            int delta = value - _coinsCount;
            _coinsCount = value;
            PlayerPrefs.SetInt("CoinsCount", _coinsCount);
            PlayerPrefs.SetInt("CoinsDelta", PlayerPrefs.GetInt("CoinsDelta", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateCoinsCount != null)
            {
                UpdateCoinsCount();
            }
        }
    }

    public int ReverseBonusCount
    {
        get
        {
            return _reverseBonusCount;
        }
        set
        {
            int delta = value - _reverseBonusCount;
            _reverseBonusCount = value;
            PlayerPrefs.SetInt("RBC", _reverseBonusCount);
            PlayerPrefs.SetInt("RBD", PlayerPrefs.GetInt("RBD", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateReverseBonusCount != null)
            {
                UpdateReverseBonusCount();
            }
        }
    }

    public int MagnetBonusCount
    {
        get
        {
            return _magnetBonusCount;
        }
        set
        {
            int delta = value - _magnetBonusCount;
            _magnetBonusCount = value;
            PlayerPrefs.SetInt("MBC", _magnetBonusCount);
            PlayerPrefs.SetInt("MBD", PlayerPrefs.GetInt("MBD", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateMagnetBonusCount != null)
            {
                UpdateMagnetBonusCount();
            }
        }
    }

    public int HammerBonusCount
    {
        get
        {
            return _hammerBonusCount;
        }
        set
        {
            int delta = value - _hammerBonusCount;
            _hammerBonusCount = value;
            PlayerPrefs.SetInt("HBC", _hammerBonusCount);
            PlayerPrefs.SetInt("HBD", PlayerPrefs.GetInt("HBD", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateHammerBonusCount != null)
            {
                UpdateHammerBonusCount();
            }
        }
    }

    public int ShuffleBonusCount
    {
        get
        {
            return _shuffleBonusCount;
        }
        set
        {
            int delta = value - _shuffleBonusCount;
            _shuffleBonusCount = value;
            PlayerPrefs.SetInt("SBC", _shuffleBonusCount);
            PlayerPrefs.SetInt("SBD", PlayerPrefs.GetInt("SBD", 0) + delta);
            PlayerPrefs.Save();
            if(UpdateShuffleBonusCount != null)
            {
                UpdateShuffleBonusCount();
            }
        }
    }

    public bool IsNotificationsEnabled
    {
        get
        {
            return _isNotificationsEnabled;
        }
        set
        {
            _isNotificationsEnabled = value;
            PlayerPrefs.SetInt("SendNotifications", _isNotificationsEnabled? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool SoundActive
    {
        get
        {
            return _soundActive;
        }
        set
        {
            _soundActive = value;
            PlayerPrefs.SetInt("SoundEnableKey", _soundActive? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool MusicActive
    {
        get
        {
            return _musicActive;
        }
        set
        {
            _musicActive = value;
            PlayerPrefs.SetInt("MusicEnableKey", _musicActive? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool ZoomActive
    {
        get
        {
            return _zoomActive;
        }
        set
        {
            _zoomActive = value;
            PlayerPrefs.SetInt("ZoomEnableKey", _zoomActive? 1 : 0);
            PlayerPrefs.Save();
            if(UpdateZoomActive != null)
            {
                UpdateZoomActive();
            }
        }
    }

    public void SetInitialValues()
    {
        var startValues = BuildConfigurator.Instance.Start;

        // Each counter reads its saved value and falls back to the build's start value when the
        // key is missing, so a fresh install gets 200 coins and 3 spins.
        _coinsCount = PlayerPrefs.GetInt("CoinsCount", startValues.Coins);

        _spinsCount = PlayerPrefs.GetInt("TotemSpinsCount", startValues.Spins);
        _crystalCount = PlayerPrefs.GetInt("CrystalsCount", startValues.ContinueCrystals);
        _reverseBonusCount = PlayerPrefs.GetInt("RBC", startValues.Reverses);
        _magnetBonusCount = PlayerPrefs.GetInt("MBC", startValues.Magnets);
        _hammerBonusCount = PlayerPrefs.GetInt("HBC", startValues.Hammers);
        _shuffleBonusCount = PlayerPrefs.GetInt("SBC", startValues.Shuffles);

        // Options default to ads shown and notifications, sound and music on; zoom keeps its field
        // default unless the ratio check below turns it off.
        _isDisabledAds = PlayerPrefs.GetInt("IDA", 0) == 1;
        _isNotificationsEnabled = PlayerPrefs.GetInt("SendNotifications", 1) == 1;
        _soundActive = PlayerPrefs.GetInt("SoundEnableKey", 1) == 1;
        _musicActive = PlayerPrefs.GetInt("MusicEnableKey", 1) == 1;
        _zoomActive = PlayerPrefs.GetInt("ZoomEnableKey", 1) == 1;
        // Goes through the property, so on screens with a ratio under 1.5 the off state is also
        // saved, and UpdateZoomActive fires if it is already assigned.
        if(WindowManager.Instance.ScreenRatio < 1.5f)
        {
            ZoomActive = false;
        }

        // Raises the default map piece's state to at least PopupShown on every load and never
        // lowers a higher saved value.
        if (PlayerPrefs.GetInt("MapPieceState_" + DefaultPieceId, 0) < (int)AddContentState.PopupShown)
        {
            PlayerPrefs.SetInt("MapPieceState_" + DefaultPieceId, (int)AddContentState.PopupShown);
        }
    }

    /// <summary>
    /// Decrements through the setter, so the count is saved, the delta key drops by one and the
    /// callback fires; callers must check the count first, since nothing here stops it going below
    /// zero.
    /// </summary>
    public void UseReverseBonus()
    {
        ReverseBonusCount--;
    }

    public void UseMagnetBonus()
    {
        MagnetBonusCount--;
    }

    public void UseHammerBonus()
    {
        HammerBonusCount--;
    }

    public void UseShuffleBonus()
    {
        ShuffleBonusCount--;
    }

    public bool AddBonusesFromConfig(string itemId)
    {
        // Looks up the pack for the item id in the server config and returns false when that pack
        // is null.
        return AddBonusesFromPack(Singleton<ServerConfig>.Instance.Config.GetBonusPack(itemId));
    }

    public bool AddBonusesFromPack(ServerConfig.BonusPackDO bonusItem)
    {
        // A null pack changes nothing and returns false.
        if(bonusItem != null)
        {
            // Each += goes through its setter, so every counter is saved, added to its delta key
            // and announced separately, even when the pack's amount is zero.
            CoinsCount += bonusItem.Coins;
            LivesController.Instance.WinLives(bonusItem.Lives);
            SpinsCount += bonusItem.Spins;
            MagnetBonusCount += bonusItem.Magnets;
            ReverseBonusCount += bonusItem.Reverses;
            HammerBonusCount += bonusItem.Hammers;
            ShuffleBonusCount += bonusItem.Shuffles;
            CrystalsCount += bonusItem.ContinueCrystals;
            // Unlimited lives and crystal bonus time are only started for positive amounts.
            if(bonusItem.UnlimitedLives > 0)
            {
                LivesController.Instance.EnableUnlimitedLives(bonusItem.UnlimitedLives);
            }
            if(bonusItem.BonusTimeCrystall > 0)
            {
                EnableCrystalBonusTime(bonusItem.BonusTimeCrystall);
            }
            return true;
        }
        return false;
    }

    public void EnableCrystalBonusTime(int seconds)
    {
        // A running bonus is extended by adding to its total seconds while the start time stays
        // put: 600 seconds left of 3600 plus 1800 gives a total of 5400, leaving 2400.
        if(CrystalBonusTimeActive)
        {
            int currentSeconds = PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
            PlayerPrefs.SetInt("CrystalsBonusTimeSeconds", currentSeconds + seconds);
        }
        else
        {
            PlayerPrefsUtils.SetDateTime("CrystalsBonusTimeStartTime", Bravinor.ConsoleUtils.Instance.ServerTime);
            PlayerPrefs.SetInt("CrystalsBonusTimeSeconds", seconds);
        }
    }

    void DisableCrystalBonusTime()
    {
        PlayerPrefsUtils.DeleteDateTime("CrystalsBonusTimeStartTime");
        PlayerPrefs.DeleteKey("CrystalsBonusTimeSeconds");
    }

    /// <summary>
    /// Returns the remaining seconds, which is the total minus the seconds since the start: a total
    /// of 3600 started 1000 seconds ago gives 2600; at zero or below it also clears the bonus keys.
    /// </summary>
    int CrystalBonusTimeLeft()
    {
        int seconds = PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
        int elapsed = (int)(Bravinor.ConsoleUtils.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("CrystalsBonusTimeStartTime")).TotalSeconds;
        int res = seconds - elapsed;
        if(res <= 0)
        {
            DisableCrystalBonusTime();
        }
        return res;
    }

    public TimeSpan CrystalDoubleRewardTimeLeft()
    {
        if (PlayerPrefsUtils.HasDateTime("CrystalsDoubleBonusActivated"))
        {
            // The window length is the server config value cDRt in seconds, and the result is that
            // length minus the time since activation: 86400 seconds activated 3600 seconds ago
            // leaves 23 hours.
            TimeSpan rewardTime = TimeSpan.FromSeconds(Singleton<ServerConfig>.Instance.Config.cDRt);
            return rewardTime - (Bravinor.ConsoleUtils.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("CrystalsDoubleBonusActivated"));
        }
        // A window never activated reads as minus one second, which is below zero, so the active
        // check reads false.
        return TimeSpan.FromSeconds(-1);
    }

    public int GetLevelFails(string id)
    {
        // One key per level id; a level never failed, or reset, reads 0.
        return PlayerPrefs.GetInt("LevelFailed_" + id, 0);
    }

    public void IncreaseLevelFails(string id)
    {
        // Reads the count and writes it back plus one, so the first failure stores 1.
        PlayerPrefs.SetInt("LevelFailed_" + id, GetLevelFails(id) + 1);
    }

    public void ResetLevelFails(string id)
    {
        // Deleting the key brings the count back to the default of 0.
        PlayerPrefs.DeleteKey("LevelFailed_" + id);
    }
}
