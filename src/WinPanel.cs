using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Runs the level-won popup. ShowInternal reads the result from GameWindow, works out stars by
/// level type, pays coins for stars beyond the previous best and saves the best result. AnimOnShow
/// starts StarsStart, which reveals stars and then flies pooled coins to the shop button while its
/// label counts up. Button handlers share CommonOnBtnClk before passing a result to _handler.
/// OnDisable resets stars, counts and listeners for the next show.
/// </summary>
public class WinPanel : PopupBase
{
    public static WinPanel Instance;

    [SerializeField]
    GameObject _coinsContainer;

    [SerializeField]
    GameObject _shopButton;
    [SerializeField]
    Text _congratText;
    [SerializeField]
    Text _shopButtonText;

    [SerializeField]
    Text currentScore;

    [SerializeField]
    GameObject[] starsObject;

    [SerializeField]
    GameObject winGirlFirst;

    [SerializeField]
    GameObject winGirlSecond;

    [SerializeField]
    GameObject starsContainer;

    [SerializeField]
    GameObject wellDoneText;

    [SerializeField]
    GoalsPanel goalsPanel;

    /// <summary>
    /// Background scale for ScaleUp. Show sets it to 1 so nothing grows until ScreenShake drops it
    /// to 0.95.
    /// </summary>
    float _scale;
    /// <summary>
    /// Set to the new star count in AddCoins and lowered by one on each ScreenShake.
    /// </summary>
    int _starEnd;

    Action<GameWindow.ResultActionType> _handler;

    /// <summary>
    /// Coins flown for 1, 2 and 3 new stars. These values also bound which star each coin starts
    /// on: coins 0–3 on the first, 4–6 on the second and 7–9 on the third.
    /// </summary>
    int[] CoinsCount = { 4, 7, 10 };
    List<ShopCoinRemove> CoinsList = new List<ShopCoinRemove>();

    LevelAddInfo levelAddInfo;

    int gameResult;

    int _totalNewStars;
    int bestResult;
    /// <summary>
    /// Coins still to fly. CoinsToShop decrements it and uses it as the index into CoinsList.
    /// </summary>
    int _coinsCount;

    private List<int> animIds = new List<int>();
    private List<int> leantweenIds = new List<int>();

    /// <summary>
    /// Balance shown on the shop button. It starts at the pre-reward coin count and rises by
    /// coinCost per landed coin.
    /// </summary>
    float internalCoinsCount;

    float coinCost;

    void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// Pairs with the RemoveAllListeners in OnDisable, so the close event reaches this panel only
    /// while it is enabled.
    /// </summary>
    public void OnEnable()
    {
        _coinsContainer.SetActive(false);
        WindowManager.Instance.OnWinPanelClose.AddListener(OnExitLevelButtonClick);
    }

    public void Show(Action<GameWindow.ResultActionType> handler)

    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.Success, false);

        Appear(ShowInternal, AnimOnShow, true);

        WindowManager.Instance.SetCurrentWindow(WindowName.WIN_PANEL);

        _scale = 1;

        _handler = handler;
    }

    private void ShowInternal()

    {
        // Read before AddCoins adds the reward, so the label starts from the old balance and the
        // coin flight counts it up.
        internalCoinsCount = PlayerData.Instance.CoinsCount;

        _shopButtonText.text = Mathf.Round(internalCoinsCount).ToString();

        levelAddInfo = GameWindow.Instance.LevelAddInfo;

        ClearCoins();

        // The stored best is read before SaveScore may overwrite it, so stars are compared against
        // the previous best.
        bestResult = PlayerPrefs.GetInt("BestResult_" + GameManager.Instance.StartLevelId, 0);

        LevelType levelType = (LevelType)levelAddInfo.Type;

        switch (levelType)
        {
            case LevelType.LimitedTime:

                SetLimitedTime();
                break;

            case LevelType.Standart:

                SetStandart();
                break;

            case LevelType.StarsForTime:

                SetStarsForTime();
                break;

            default:
                break;
        }

        // Limited-time wins skip stars, girls and the rating text; SetLimitedTime shows its own
        // picture and text.
        if (levelType != LevelType.LimitedTime)
        {
            SetGirls();

            SetCongratText();
        }

        SaveScore();

        goalsPanel.Activate();
    }

    private void AnimOnShow()
    {
        Resizer.Instance.DiminishChips(true);

        if (levelAddInfo.Type != (int)LevelType.LimitedTime)
            StartCoroutine(StarsStart());
    }

    /// <summary>
    /// One new star picks win_Bad and two pick win_Good. Any other count, including 0, picks
    /// win_Excellent.
    /// </summary>
    private void SetCongratText()
    {
        if (_totalNewStars == 1)
        {
            _congratText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Bad");
        }

        else if (_totalNewStars == 2)
        {
            _congratText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Good");
        }

        else
        {
            _congratText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Excellent");
        }           
    }

    private void ClearGirls()
    {
        winGirlFirst.SetActive(false);
        winGirlSecond.SetActive(false);
    }

    /// <summary>
    /// One star shows neither picture.
    /// </summary>
    private void SetGirls()
    {
        if(_totalNewStars == 2)
        {
            winGirlFirst.SetActive(true);
        }
        else if(_totalNewStars == 3)
        {
            winGirlSecond.SetActive(true);
        }
        
    }

    /// <summary>
    /// For n stars, the coin flight is scheduled (n + 1) × 0.5 s after the first 0.4 s wait, past
    /// the last star. For example, with 3 stars the stars appear at 0.4, 0.9 and 1.4 s and the
    /// coins start at 2.4 s.
    /// </summary>
    public IEnumerator StarsStart()
    {
        yield return new WaitForSeconds(0.4f);

        animIds.Add((LeanTween.delayedCall((_totalNewStars + 1) * 0.5f, () =>
        {
            MoveCoinsToShop();
            
        }).id));


        int soundId = (int)SoundType.Star1;

        for (int i = 0; i < _totalNewStars; i++)
        {
            starsObject[i].SetActive(true);

            // The i-th star plays the SoundType value i places after Star1.
            Singleton<AudioController>.Instance.PlaySound((SoundType)(soundId + i), false);

            yield return new WaitForSeconds(.5f);
        }

    }

    /// <summary>
    /// Pays only the difference in StarCoins between the new and previous star counts. For example,
    /// with StarCoins of 10, 20 and 40, going from 1 to 3 stars pays 30, split over 10 coins of 3
    /// each.
    /// </summary>
    public void AddCoins(int _totalOldStars)
    {
        if (_totalNewStars < 1) //если звезд меньше чем 1 не начисляем ничего
        {
            return;
        }

        float _newStarRewardInCoins = Singleton<ServerConfig>.Instance.Config.Common.StarCoins[_totalNewStars-1];
        float _oldStarRewardInCoins = _totalOldStars > 0 ? Singleton<ServerConfig>.Instance.Config.Common.StarCoins[_totalOldStars-1] : 0;

        float _winRewardInCoins = _newStarRewardInCoins - _oldStarRewardInCoins; //получить призовую монету

        // The number of flying coins depends on the new star count alone, not on how many stars
        // were gained.
        _coinsCount = CoinsCount[_totalNewStars -1];

        _starEnd = _totalNewStars;

        // The whole reward lands in the balance here, with fractions truncated; the flight only
        // animates the label.
        PlayerData.Instance.CoinsCount += (int)_winRewardInCoins;

        coinCost = _winRewardInCoins / _coinsCount;

        CoinsList = new List<ShopCoinRemove>();

        for (int i = 0; i < _coinsCount; i++)
        {
            GameObject coin = GameManager.Instance.pool.GetObjectFromPool("Coins", Vector3.zero,Quaternion.identity);

            coin.transform.SetParent(_coinsContainer.gameObject.transform);
            coin.transform.localScale = Vector3.one;

            // Each coin starts on the star it belongs to, grouped by the CoinsCount boundaries.
            if (i < CoinsCount[0])
                coin.transform.position = starsObject[0].transform.position;

            if (i >= CoinsCount[0] && i < CoinsCount[1])
                coin.transform.position = starsObject[1].transform.position;

            if (i >= CoinsCount[1] && i < CoinsCount[2])
                coin.transform.position = starsObject[2].transform.position;

            coin.GetComponent<ShopCoinRemove>().shopBtnTransform = _shopButton.transform;
            CoinsList.Add(coin.GetComponent<ShopCoinRemove>());
            coin.gameObject.layer = LayerMask.NameToLayer("ModalWindow");
        }
       
    }

    private void SetStandart()
    {
        gameResult = GameWindow.Instance.CurrentScore;

        currentScore.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Score") + gameResult;

        _totalNewStars = GetStarsStandart(gameResult);

        int bestStar = GetStarsStandart(bestResult);

        // Coins are paid only when the new score beats the star count of the stored best.
        if (_totalNewStars > bestStar)
        {
            AddCoins(bestStar);
        }
    }

    private void SetStarsForTime()
    {
        gameResult = GameWindow.Instance.GetTimeElapsed();

        // Shows elapsed seconds as minutes and seconds, for example 75 s as "01:15".
        DateTime tempDateTime = new DateTime() + TimeSpan.FromSeconds(gameResult);

        currentScore.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Time") + tempDateTime.ToString("mm:ss");


        _totalNewStars = GetStarsTimeAttack(gameResult);

        int bestStar = GetStarsTimeAttack(bestResult);

        // A best of 0 means no earlier time was stored; bestStar is then 0, so the full reward is
        // paid.
        if (bestResult == 0 || _totalNewStars > bestStar)
        {
            AddCoins(bestStar);
        }
    }

    private void SetLimitedTime()
    {
        gameResult = GameWindow.Instance.GetTimeElapsed();

        DateTime tempDateTime = new DateTime() + TimeSpan.FromSeconds(gameResult);

        currentScore.text = SmartLocalization.LanguageManager.Instance.GetTextValue("win_Time") + tempDateTime.ToString("mm:ss");

        starsContainer.SetActive(false);

        wellDoneText.SetActive(true);

        winGirlSecond.SetActive(true);
    }

    /// <summary>
    /// The looped coin sound runs from 0.7 s to 0.8 + 0.1 × n s while coins launch 0.1 s apart. For
    /// example, 7 coins launch from 0 to 0.6 s and the sound plays from 0.7 to 1.5 s.
    /// </summary>
    public void MoveCoinsToShop()
    {
        if (_coinsCount <= 0)
        {
            return;
        }

        _coinsContainer.SetActive(true);

        float animDur = 0.1f * _coinsCount;

        leantweenIds.Add(LeanTween.delayedCall(0.7f, () =>
        {
            // The loop starts only if the panel is still shown; the stop is scheduled either way.
            if (this.gameObject.activeSelf)
            {
                Singleton<AudioController>.Instance.PlayLooped(SoundType.TotemCoins);
            }
        }).id);

        leantweenIds.Add(LeanTween.delayedCall(0.8f + animDur, () =>
        {
            Singleton<AudioController>.Instance.StopLooped(SoundType.TotemCoins); ;
        }).id);

        for (int i = 0; i < _coinsCount; i++)
        {

            // The callbacks do not use i; each call takes the next coin from the end of CoinsList.
            animIds.Add((LeanTween.delayedCall(0.1f * i, () =>
            {

                CoinsToShop();

            }).id));
        }
    }

    /// <summary>
    /// Coins from an earlier show are only deactivated, and the list is emptied.
    /// </summary>
    private void ClearCoins()
    {
        foreach (Transform child in _coinsContainer.transform)
        {
            child.gameObject.SetActive(false);
        }

        CoinsList.Clear();
    }

    public void OnDisable()
    {
        ClearGirls();
        // A limited-time win hides the stars and shows the well-done text; the next win starts
        // from the usual panel.
        starsContainer.SetActive(true);
        wellDoneText.SetActive(false);

        // Zeroing the counts keeps a later show without new stars from flying or paying coins.
        _totalNewStars = 0;
        _coinsCount = 0;

        // Pending star and coin launches are cancelled here; the sound timers in leantweenIds are
        // cancelled by CommonOnBtnClk.
        foreach(int animID in animIds)
        {
            LeanTween.cancel(animID);
        }

        for(int i = 0; i < 3; i++)
        {
            starsObject[i].SetActive(false);
        }

        // Removes every listener on the close event, including the one added in OnEnable.
        WindowManager.Instance.OnWinPanelClose.RemoveAllListeners();
    }

    private void CommonOnBtnClk()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);

        ClearCoins();
        foreach (int id in leantweenIds)
        {
            LeanTween.cancel(id);
        }
        Singleton<AudioController>.Instance.StopLooped(SoundType.TotemCoins);


        // A three-star win registers the episode with the three-stars offer if that offer is
        // running.
        if (_totalNewStars == 3)
        {
            CheckForOfferActive();
        }
    }
    public void OnRestartButtonClick()
    {
        CommonOnBtnClk();

        Disappear(null);

        _handler(GameWindow.ResultActionType.RESTART);

        WindowManager.Instance.SetCurrentWindow(WindowName.GAME_WINDOW);
    }

    public void OnNextLevelButtonClick()
    {
        CommonOnBtnClk();

        if (Singleton<AdsController>.Instance.AdsEnabled)
        {
            // The ad callback reaches OnExitLevel by name through Invoke, 0.1 s after it fires. If
            // ShowFSAd returns false, this click does nothing more.
            if (Singleton<AdsController>.Instance.ShowFSAd(GameManager.Instance.Level.Id, () => { Invoke("OnExitLevel", 0.1f); }))
            {
                this.DisappearImmediate();
            }
        }
        else
        {
            OnExitLevel();
        }
    }

    public void OnExitLevelButtonClick()
    {       
        CommonOnBtnClk();

        OnExitLevel();
    }

    /// <summary>
    /// Unlike restart, this does not call Disappear; it only reports EXIT and switches the current
    /// window.
    /// </summary>
    public void OnExitLevel()
    {
        _handler(GameWindow.ResultActionType.EXIT);

        WindowManager.Instance.SetCurrentWindow(WindowName.LEVEL_WINDOW);
    }

    /// <summary>
    /// Grows the background back at 0.005 per frame, so from 0.95 it takes about 10 frames to reach
    /// 1.
    /// </summary>
    IEnumerator ScaleUp()
    {
        while (_scale < 1)
        {
            _scale += 0.005f;
            background.localScale = new Vector2(_scale, _scale);

            yield return new WaitForEndOfFrame();
        }
    }

    private void CoinsToShop()
    {
        // Decrementing before indexing makes the first call use the last coin in the list.
        _coinsCount--;

        if (_coinsCount >= 0 && CoinsList.Count > 0)
        {
            var animCoin = CoinsList[_coinsCount];

            // Jitters the start by up to ±0.25 on x and ±0.5 on y so the coins do not stack.
            animCoin.transform.position = new Vector2(animCoin.transform.position.x + UnityEngine.Random.Range(-0.25f, 0.25f),
                animCoin.transform.position.y + UnityEngine.Random.Range(-0.5f, 0.5f));

            animCoin.CoinMoveWinPanel(UpdateShopButton);
        }
    }

    /// <summary>
    /// Thresholds are checked in ascending order and higher scores win. For example, with
    /// thresholds of 100, 200 and 300, a score of 250 gives 2.
    /// </summary>
    int GetStarsStandart(int score)
    {
        int result = 0;

        if (score >= levelAddInfo.OneStar)
            result = 1;

        if (score >= levelAddInfo.TwoStar)
            result = 2;

        if (score >= levelAddInfo.ThreeStar)
            result = 3;

        return result;
    }   

    /// <summary>
    /// Lower times win, and 0 means no time, giving 0 stars. Any other time earns at least one star
    /// without checking OneStar. For example, with TwoStar 60 and ThreeStar 40, a time of 50 gives
    /// 2.
    /// </summary>
    int GetStarsTimeAttack(int score)
    {
        if (score == 0)
            return 0;

        int result = 1;

        if (score <= levelAddInfo.TwoStar)
            result = 2;

        if (score <= levelAddInfo.ThreeStar)
            result = 3;

        return result;
    }

    /// <summary>
    /// Standard levels keep the highest score. Other types keep the lowest time, with a stored 0
    /// counting as none. The level is reported completed whether or not the best changed.
    /// </summary>
    private void SaveScore()
    {
        int bestResult = PlayerPrefs.GetInt("BestResult_" + GameManager.Instance.StartLevelId, 0);

        LevelType levelType = GameWindow.Instance.LevelType;

        switch (levelType)
        {
            case LevelType.Standart:

                if (gameResult > bestResult)
                {
                    SetNewBestResult();
                }

                break;

            default:

                if (gameResult < bestResult || bestResult == 0)
                {
                    SetNewBestResult();
                }

                break;
        }

        Singleton<SyncController>.Instance.SendLevelCompleted(GameManager.Instance.StartLevelId);

        PlayerData.Instance.ResetLevelFails(GameManager.Instance.LevelId);
    }

    private void SetNewBestResult()
    {
        PlayerPrefs.SetInt("BestResult_" + GameManager.Instance.StartLevelId, gameResult);

        GameStateManager.Instance.ChangeStarsEpisode(GameManager.Instance.EpisodeIndex);
    }

    private void CheckForOfferActive()
    {
        if(OfferController.Instance.GetThreeStarsActive())
        {
            OfferController.Instance.AddGetThreeStarsLevel(GameManager.Instance.EpisodeIndex);
        }
    }

    /// <summary>
    /// Shrinks the background to 95% and lets ScaleUp grow it back.
    /// </summary>
    public void ScreenShake()
    {
        _scale = 0.95f;
        _starEnd--;

        StartCoroutine(ScaleUp());
    }

    /// <summary>
    /// Runs as each win-panel coin lands, adding one share of the reward; the label shows the
    /// rounded total.
    /// </summary>
    public void UpdateShopButton()
    {
        internalCoinsCount += coinCost;
        _shopButtonText.text = Mathf.Round(internalCoinsCount).ToString();
    }
}
