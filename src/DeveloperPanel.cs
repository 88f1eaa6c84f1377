/*
 * A debug panel that changes player data and game state directly from UI buttons: currencies,
 * boosters, lives, totem spins, level results and whole-episode completion, plus test calls into
 * the ad controllers. Most handlers write to singletons such as PlayerData, LevelsStorage and
 * GameStateManager, then hide the panel through OnCancelButtonClick. Per-level results go through
 * CompleteLevel, which marks a level done and stores a best score taken from that level's star
 * thresholds. OnStarsLevelsButtonClick runs that for every level of _selectedEpisode and then
 * grants that episode's chests, quests and map regions.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class DeveloperPanel : MonoBehaviour
{
    [SerializeField] private MapWindow _mapWindow;

    [SerializeField] private ShopWindow _shopWindow;

    /// <summary>
    /// Starts at -1 and is passed unchanged to every LevelsStorage call in
    /// OnStarsLevelsButtonClick, so it has to hold a real episode index before that button is used.
    /// </summary>
    public int _selectedEpisode = -1;

    private int _countLevels;
   
    /// <summary>
    /// The amounts for the three coin buttons. OnCoins3ButtonClick and OnCoins100ButtonClick both
    /// read index 2, so each adds 100.
    /// </summary>
    private List<int> _CoinsValue = new List<int>() { 10, 50, 100 };

    /// <summary>
    /// Booster amounts picked by the button's int argument: 0 gives 1, 1 gives 5, 2 gives 10. Any
    /// other index makes the List indexer throw before anything is added.
    /// </summary>
    private List<int> _HintsValue = new List<int>() { 1, 5, 10 };

    #region Buttons
    public void OnCancelButtonClick()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike most handlers, this leaves the panel open, so it can be pressed several times, adding
    /// 3 spins each time.
    /// </summary>
    public void OnTotemSpinAdd()
    {
        PlayerData.Instance.SpinsCount += 3;
    }

    public void OnTotemSpinDelete()
    {
        // The count is zeroed first so that CheckForNoSpins sees the empty value and Totems can
        // react to it.
        PlayerData.Instance.SpinsCount = 0;
        Totems.Instance.CheckForNoSpins();
    }

    public void OnTotemPrize(int num)
    {
        Totems.Instance.SetDeveloperPrize(num);
        OnCancelButtonClick();
    }


    public void OnStarButtonClick(int _num)
    {
        LevelStarsComplete(_num);
        OnCancelButtonClick();
    }

    public void OnLevelLoseButtonClick()
    {
        // Reports a lost level to GameManager, with score 0.
        GameManager.Instance.LevelDeveloperPanel(false, 0);
        OnCancelButtonClick();
    }

    public void OnReverseButtonClick( int value)
    {
        PlayerData.Instance.ReverseBonusCount += _HintsValue[value];
        OnCancelButtonClick();
    }

    public void OnMagnetButtonClick( int value )
    {
        PlayerData.Instance.MagnetBonusCount += _HintsValue[value];
        OnCancelButtonClick();
    }

    public void OnHammerButtonClick( int value )
    {
        PlayerData.Instance.HammerBonusCount += _HintsValue[value];
        OnCancelButtonClick();
    }

    public void OnShuffleButtonClick( int value )
    {
        PlayerData.Instance.ShuffleBonusCount += _HintsValue[value];
        OnCancelButtonClick();
    }

    public void OnHintsClearButtonClick()
    {
        PlayerData.Instance.ReverseBonusCount = 0;
        PlayerData.Instance.MagnetBonusCount = 0;
        PlayerData.Instance.HammerBonusCount = 0;
        PlayerData.Instance.ShuffleBonusCount = 0;

        OnCancelButtonClick();
    }

    public void OnCoins1ButtonClick()
    {
        AddCoins(_CoinsValue[0]);
        OnCancelButtonClick();
    }

    public void OnCoins2ButtonClick()
    {
        AddCoins(_CoinsValue[1]);
        OnCancelButtonClick();
    }

    public void OnCoins3ButtonClick()
    {
        AddCoins(_CoinsValue[2]);

        OnCancelButtonClick();
    }

    public void OnCoins100ButtonClick()
    {
        AddCoins(_CoinsValue[2]);
        OnCancelButtonClick();
    }

    public void OnCoins1000ButtonClick()
    {
        AddCoins(1000);
        OnCancelButtonClick();
    }

    public void OnCoinsClearButtonClick()
    {
        PlayerData.Instance.CoinsCount = 0;
        OnCancelButtonClick();
    }

    public void OnADSButtonClick()
    {
        // This only sets the flag to false and logs it. The panel stays open.
        PlayerData.Instance.IsDisabledAds = false;
        
        Debug.Log("ADS: " + PlayerData.Instance.IsDisabledAds);
    }
    
    public void OnLivesClearButtonClick()
    {
        LivesController.Instance.DeveloperLives(0);
        OnCancelButtonClick();
    }

    public void OnLivesAllButtonClick()
    {
        LivesController.Instance.RefillLives();
        OnCancelButtonClick();
    }

    public void OnUnlimitedLivesButtonClick()
    {
        LivesController.Instance.EnableUnlimitedLives(600);
        OnCancelButtonClick();
    }

    public void OnOpenMapButtonClick()
    {
        OpenMap();
        OnCancelButtonClick();
    }

    public void OnCoinsShopAdd()
    {
        _shopWindow.SpawnCoinsDeveloper();
        OnCancelButtonClick();
    }

    public void OnResetProgressClick()
    {
        GameStateManager.Instance.ClearProgress();
        OnCancelButtonClick();
    }

    public void OnActivateDoubleBonusOfferCoins()
    {
        OfferController.Instance.developerShopOfferActive = true;
        ShopWindow.Instance.OnEnableOfferDevelop();
        OnCancelButtonClick();
    }

    public void OnCacheFS()
    {
        Singleton<AdsController>.Instance.CacheFSAd("test");
    }

    public void OnShowFS_CB()
    {
        Singleton<AdsController>.Instance.ChartboostController.ShowFSAd("test", null);
    }

    public void OnShowFS_Admob()
    {
        Singleton<AdsController>.Instance.AdmobController.ShowFSAd("test", null);
    }

    public void OnShowVideo_Admob()
    {
        Singleton<AdsController>.Instance.AdmobController.ShowVideoAd(null);
    }

    public void OnShowVideo_CB()
    {
        Singleton<AdsController>.Instance.ChartboostController.ShowVideoAd(null);
    }

    public void OnShowVideo_UA()
    {
        Singleton<AdsController>.Instance.UnityAdsController.ShowVideoAd(null);
    }

    /// <summary>
    /// Marks both tutorials as seen, then completes every level of _selectedEpisode with the given
    /// star count. It then grants that episode's unclaimed chest and quest bonuses and sets its map
    /// regions to Received. With star 3 it also grants the episode's final chest once. For example,
    /// with star 2 each level's best result becomes its TwoStar score, the final-chest block is
    /// skipped, and the Map scene is not reloaded.
    /// </summary>
    public void OnStarsLevelsButtonClick(int star)
    {
        PlayerPrefs.SetInt("TutorialType" + TutorialType.Levels, 1);
        PlayerPrefs.SetInt("TutorialType" + TutorialType.Boosters, 1);

        _countLevels = LevelsStorage.Instance.LevelCount(_selectedEpisode);
        string NameLevel = string.Empty;
        for ( int lvl = 0; lvl < _countLevels; lvl++ )
        {
             NameLevel = LevelsStorage.Instance.GetLevelId(_selectedEpisode, lvl);
            
            // CompleteLevel runs with refresh on, so an open LevelsWindow is refreshed once per
            // level.
            CompleteLevel(NameLevel, star);
        }

        //сундуки
        List<Chest> chests = LevelsStorage.Instance.GetChestsForEpisode(_selectedEpisode);
        foreach (var c in chests)
        {
            //if receved skip
            if (c.IsReceived)
            {
                continue;
            }

            //if not got until now
            PlayerData.Instance.AddBonusesFromConfig(c.Id);
            c.State = AddContentState.Received;
        }

        //квесты
        List<Quest> quests = LevelsStorage.Instance.GetQuestsForEpisode(_selectedEpisode);
        foreach (var quest in quests)
        {
            if (quest.IsCompleted)
            {
                continue;
            }

            PlayerData.Instance.AddBonusesFromConfig(quest.Id);
            quest.State = AddContentState.Received;
        }

        //регионы
        List<MapRegion> mapRegions = LevelsStorage.Instance.GetMapRegionsForEpisode(_selectedEpisode);
        foreach (var region in mapRegions)
        {
            // Regions whose state is already at or past Received are left alone, so a later state
            // is never moved back.
            if (region.State >= AddContentState.Received)
            {
                continue;
            }

            region.State = AddContentState.Received;
        }

        //three stars chest
        if (star == 3)
        {
            bool gotStars = LevelsStorage.Instance.GetThreeStarsChestGot(_selectedEpisode);
            // The stored flag stops the final chest's bonuses from being granted again on a
            // repeated three-star run.
            if (!gotStars)
            {
                LevelsStorage.Instance.SetThreeStarsChestGot(_selectedEpisode);
                PlayerData.Instance.AddBonusesFromConfig("FinalChest_Epi" + _selectedEpisode);
            }
        }

        //проверить не получен ли последний эпизод
        int episodesCount = LevelsStorage.Instance.EpisodeCount;

        //сколько пройдено эпизодов на 100%
        int countCompleteEpisodes = 0;
        for (int i = 0; i < episodesCount; i++)
        {
            if (LevelsStorage.Instance.IsEpisodeCompleted(i))
                countCompleteEpisodes += 1;
        }
        // This needs an exact count. With 10 episodes, GameFinished is set only when exactly 8
        // episodes report completed.
        if (countCompleteEpisodes == episodesCount - 2)
        {
            PlayerPrefs.SetInt("GameFinished", 1);
        }

        // RewardsController.SetStart runs only the first time the MapActivated flag gets set.
        if (PlayerPrefs.GetInt("MapActivated", 0) == 0)
        {
            PlayerPrefs.SetInt("MapActivated", 1);
            RewardsController.Instance.SetStart();
        }

       
        GameStateManager.Instance.ChangeStarsEpisode(_selectedEpisode);
        OnCancelButtonClick();
        if ( star == 3 )
        {
            SceneManager.LoadScene("Map");
        }
    }

    /// <summary>
    /// Always marks the level completed. For 1 to 3 stars it also writes the matching threshold
    /// score as the level's best result, and any other value leaves that score unchanged.
    /// </summary>
    private void CompleteLevel(string _levelID, int _starsAdd, bool refresh = true)
    {
       
        LevelAddInfo levelAddInfo = LevelsStorage.Instance.GetLevelAddInfo(_levelID);
        GameStateManager.Instance.SetLevelCompleted(_levelID);

        if ( _starsAdd == 3 )
        {
            PlayerPrefs.SetInt("BestResult_" + _levelID, levelAddInfo.ThreeStar);
        }
        
        if ( _starsAdd == 2 )
        {
            PlayerPrefs.SetInt("BestResult_" + _levelID , levelAddInfo.TwoStar);
        }

        if ( _starsAdd == 1 )
        {
            PlayerPrefs.SetInt("BestResult_" + _levelID, levelAddInfo.OneStar);
        }

        if ( refresh && LevelsWindow.Instance != null )
        {
            LevelsWindow.Instance.RefreshLevels();
        }
    }

    /// <summary>
    /// Looks up the star thresholds of the level now being played and reports a win with the
    /// matching score. A count outside 1 to 3 reports a win with score 0.
    /// </summary>
    private void LevelStarsComplete(int count)
    {
        int score = 0;
        LevelAddInfo addInfo = LevelsStorage.Instance.GetLevelAddInfo(GameManager.Instance.Level.Id);

        switch ( count )
        {
            case 1:
                score = addInfo.OneStar;
                break;
            case 2:
                score = addInfo.TwoStar;
                break;
            case 3:
                score = addInfo.ThreeStar;
                break;
        }

        GameManager.Instance.LevelDeveloperPanel(true, score);
    }

    private void AddCoins(int coins)
    {
        PlayerData.Instance.CoinsCount += coins;
    }

    /// <summary>
    /// Shows each hidden map piece at once, with alpha 1 over zero duration, and marks it
    /// ShownOnMap, then reloads the Map scene. Pieces that are already active keep their state.
    /// </summary>
    private void OpenMap()
    {
        foreach (var piece in _mapWindow.PiecesList)
        {
            if (!piece.gameObject.activeSelf)
            {
                piece.gameObject.SetActive(true);
                LeanTween.alpha(piece.gameObject, 1f, 0f);

                piece.State = AddContentState.ShownOnMap;
            }
        }

        SceneManager.LoadScene("Map");
    }
    #endregion

    /// <summary>
    /// Marks the totem episode's levels completed directly through GameStateManager. Unlike
    /// CompleteLevel, this writes no best result and refreshes no LevelsWindow. The panel also
    /// stays open.
    /// </summary>
    public void OnTotemsDeleteChains()
    {
        // Only the totem episode is completed here, without stars or rewards.
        int episodeId = LevelsStorage.TotemEpisodeNum;

        int countLevels = LevelsStorage.Instance.LevelCount(episodeId);

        string NameLevel = string.Empty;

        for (int lvl = 0; lvl < countLevels; lvl++)
        {
            NameLevel = LevelsStorage.Instance.GetLevelId(episodeId, lvl);

            GameStateManager.Instance.SetLevelCompleted(NameLevel);
        }
    }
}
