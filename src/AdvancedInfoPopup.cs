/*
 * Shows one reusable info popup for map pieces, chests, quests, totems and rewarded-video offers,
 * filling its texts and bonus tiles inside the callback passed to Appear. Two delegate fields
 * carry the closing behaviour. When onCloseAnim is set, OK runs it instead of closing: it flies
 * the prize tiles away and grants rewards, or starts an ad. onClose runs after the disappear
 * animation. Close clears onCloseAnim and re-enables OK, then either loads the Map scene when
 * _afterBonusLevel is set, or disappears and resets the shared widgets for the next showing. The
 * video path checks reachability and cooldown, shows an ad, then closes with coins or reappears
 * with a message or a countdown.
 */
using Bravinor;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AdvancedInfoPopup : PopupBase
{
    [SerializeField] private Text TitleText;
    [SerializeField] private Text CommonInfoText;
    [SerializeField] private Button CloseButton;
    [SerializeField] private Text OkButtonText;
    [SerializeField] private Button CancelButton;
    [SerializeField] private Button OkButton;
    [SerializeField] private Text CancelButtonText;
    [SerializeField] private GameObject BannerPanel;
    [SerializeField] private GameObject winGirl;
    [SerializeField] private BonusItemsSetter bonusItemsContainer;
     

    private Action onClose;
    private Action onCloseAnim;
    private MapPiece _mapPiece;
    private bool _afterBonusLevel;

    public void Show(MapPiece mapPiece, bool afterBonusLevel = false)
    {
        // Both fields are stored before CheckForVideo, which reads _mapPiece.
        _mapPiece = mapPiece;
        _afterBonusLevel = afterBonusLevel;

        // For a rewarded-video piece whose intro was already shown and whose cooldown has passed,
        // the popup never appears: the ad is requested directly when online, and an error message
        // is shown otherwise.
        if (CheckForVideo())
        {
            return;
        }

        Appear(() =>
        {
            if (_afterBonusLevel)
            {
                SetAfterBonusFinished();
            }
            else
            {
                SetType(_mapPiece.type);    
            }
        }, null, false);
    }

    public void ShowForChest(string chestId)
    {
        Appear(
            () =>
                {
                    Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
                    OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusGet");
                    // OK now flies the tiles away and grants the pack found under the chest id,
                    // instead of closing at once.
                    onCloseAnim = () => AnimPrizeOnClose(chestId);
                    TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusChestTitle");
                    CommonInfoText.gameObject.SetActive(true);
                    CommonInfoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusChestCongrat");
                    winGirl.SetActive(true);
                    SetBonusInfoForId(chestId);
                }, null, true);
        // onClose is set to null in Close's disappear callback after it runs, so this hook fires
        // once per showing.
        onClose += LevelsWindow.Instance.UpdatePositionAfterChest;
    }

    public void ShowForQuest(string questId)
    {
        Appear(
            () =>
                {
                    Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
                    OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_QuestGet");
                    onCloseAnim = () => AnimPrizeOnClose(questId);
                    TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_QuestTitle");
                    CommonInfoText.gameObject.SetActive(true);
                    CommonInfoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_QuestCongrat");
                    winGirl.SetActive(true);
                    SetBonusInfoForId(questId);
                }, null, true);
        onClose += OpenMapWindow;
    }

    public void ShowForTotems()
    {
        Appear(() =>
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
            OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusGet");
            onCloseAnim = () => AnimPrizeOnClose("Totems");
            TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusTotemTitle");
            CommonInfoText.gameObject.SetActive(true);
            CommonInfoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusTotemCongrat");
            winGirl.SetActive(true);
            bonusItemsContainer.SetKey();
            // With _afterBonusLevel set, AnimPrizeOnClose reparents the tiles and Close loads the
            // Map scene instead of disappearing.
            _afterBonusLevel = true;
        }, null, true);
    }
    
    //chest3stars
    public void ShowForThreeStarsChest(string chestId, Action afterClose = null)
    {
        Appear(
            () =>
            {
                Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
                OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusGet");
                onCloseAnim = () => AnimPrizeOnClose(chestId);
                TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusChestTitle");
                CommonInfoText.gameObject.SetActive(true);
                CommonInfoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusChestCongrat");
                winGirl.SetActive(true);
                SetBonusInfoForId(chestId);
            }, null, true);
        // A null afterClose leaves onClose unchanged, because combining a delegate with null
        // returns the delegate itself.
        onClose += afterClose;
    }

    /// <summary>
    /// Piece types other than these three leave the texts as they are.
    /// </summary>
    private void SetType(PieceType type)
    {
        switch (type)
        {
            case PieceType.RewardedVideo:
                SetVideoInfo();
                break;
            case PieceType.Bonus:
                Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
                OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("util_ok");
                TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_QuestSoon");
                break;
            case PieceType.GameEnd:
                TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_GameEndTitle");
                bonusItemsContainer.SetTextOnly(SmartLocalization.LanguageManager.Instance.GetTextValue("info_GameEndDescr"));
                break;
        }
    }

    /// <summary>
    /// Grants the reward first, then disables OK so it cannot fire again while tiles fly; Close
    /// re-enables it.
    /// </summary>
    private void AnimPrizeOnClose(string customId = "")
    {
        GiveBonusReward(customId);

        float tickTime = 0.75f;
        int countTween = 0;
        OkButton.enabled = false;

        var bonuses = bonusItemsContainer.Tiles;
        // Active tiles are moved under the popup's own transform, so they draw above its panel
        // while flying. Iterating backwards with SetAsLastSibling leaves tile 0 as the last
        // sibling, drawn on top.
        if (_afterBonusLevel || customId != string.Empty)
        {
            for (int i = bonuses.Count - 1; i >= 0; i--)
            {
                var piece = bonuses[i].gameObject;
                if (!piece.activeSelf)
                {
                    continue;
                }
                piece.transform.SetParent(gameObject.transform);
                piece.transform.SetAsLastSibling();
            }    
        }
        
        // Example with three active tiles: each flight lasts 0.75 s and they start at 0, 0.75 and
        // 1.5 s, so the last one lands at 2.25 s. Close is scheduled at that same time, countTween
        // × 0.75.
        for (int i = 0; i < bonuses.Count; i++)
        {
            var piece = bonuses[i].gameObject;
            if (!piece.activeSelf) continue;
            Singleton<AudioController>.Instance.PlaySound(SoundType.HintReverse);

            Vector3 pos = piece.transform.position;
            // Path starts at the tile, is shaped by two points 3 units above it and ends at world
            // point (0, -8, 0).
            var path = new[] { pos, new Vector3(pos.x, pos.y + 3.0f, pos.z), new Vector3(pos.x, pos.y + 3.0f, pos.z), new Vector3(0.0f, -8.0f, 0.0f) };
                
            LeanTween.move(piece.gameObject, path, tickTime).setEase(LeanTweenType.easeInQuad).setDelay(i * tickTime).setOnComplete(() =>
                {
                    Singleton<AudioController>.Instance.PlaySound(SoundType.GetCoin);
                });
            countTween++;
        }

        LeanTween.delayedCall(countTween * tickTime, Close);
    }

    private void SetBonusInfoForMap()
    {
        bonusItemsContainer.SetBonusInfo(Singleton<ServerConfig>.Instance.Config.GetBonusPack(_mapPiece.bonusPackId));
    }

    private void SetBonusInfoForId(string id)
    {
        bonusItemsContainer.SetBonusInfo(Singleton<ServerConfig>.Instance.Config.GetBonusPack(id));
    }

    //Set bonus pws content
    private void SetAfterBonusFinished()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.HintMatch3);
        
        TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusCongratTitle");
        CommonInfoText.gameObject.SetActive(true);
        CommonInfoText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusCongratText");
        OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_BonusGet");

        // OK runs the prize flight, which grants the map piece's pack through GiveBonusReward with
        // an empty id. Close then loads the Map scene, because _afterBonusLevel is true on this
        // path.
        onClose += () => GiveBonusReward();
        onCloseAnim += () => AnimPrizeOnClose();

        SetBonusInfoForMap();

        //girl
        winGirl.SetActive(true);
    }

    /// <summary>
    /// A non-empty id grants only that pack. An empty id grants the map piece's pack, and refreshes
    /// the piece's state unless the popup is shown after a bonus level.
    /// </summary>
    private void GiveBonusReward(string id = "")
    {
        if (id != string.Empty)
        {
            PlayerData.Instance.AddBonusesFromConfig(id);
            return;
        }

        PlayerData.Instance.AddBonusesFromConfig(_mapPiece.bonusPackId);
        if (!_afterBonusLevel)
        {
            _mapPiece.UpdateState();
        }
    }

    private void RateGame()
    {
        Application.OpenURL(BuildConfigurator.Instance.Common.RateUri);
        Close();
    }

    #region Events

    public void OnEnable()
    {
        // The girl starts hidden; each prize variant turns her back on inside its Appear callback.
        winGirl.SetActive(false);
        // OnDisable removes every listener on this event, not only OnBack.
        WindowManager.Instance.OnPieceInfoPanelClose.AddListener(OnBack);
        WindowManager.Instance.SetCurrentWindow(WindowName.PIECE_INFO_PANEL);
    }

    public void OnDisable()
    {
        WindowManager.Instance.OnPieceInfoPanelClose.RemoveAllListeners();
        StopAllCoroutines();
    }

    public void OnOkButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        // A pending OK action (prize flight or ad) takes the place of a plain close.
        if (onCloseAnim != null)
        {
            onCloseAnim();
        }
        else
        {
            Close();
        }
    }

    // Back presses the button that the popup shows: close where it is shown, else OK, which is
    // disabled while the prize flies.
    private void OnBack()
    {
        if (CloseButton.gameObject.activeSelf)
        {
            Close();
        }
        else if (OkButton.enabled)
        {
            OnOkButtonClick();
        }
    }

    public void OnCloseButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        Close();
    }

    #endregion Events

    private void Close()
    {
        // Clears the OK action so the next showing does not inherit this one's.
        onCloseAnim = null;
        OkButton.enabled = true;
        // After a bonus level, the Map scene is loaded instead, so the widget reset below and
        // onClose do not run here.
        if (_afterBonusLevel)
        {
            OpenMapWindow();
        }
        else
        {
            Disappear(
                () =>
                    {
                        if (onClose != null)
                        {
                            onClose();
                        }

                        // Shared widgets go back to their defaults, so the next variant starts
                        // from a plain popup with an "ok" button.
                        BannerPanel.SetActive(false);

                        OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("util_ok");
                        CloseButton.gameObject.SetActive(false);
                        CancelButton.gameObject.SetActive(false);
                        CommonInfoText.gameObject.SetActive(false);

                        onClose = null;
                        bonusItemsContainer.HideAllTiles();
                    });
        }
    }

    private void OpenMapWindow()
    {
        WindowManager.Instance.LoadSceneWithFade("Map");
    }
    
    #region Video

    /// <summary>
    /// Returns true when Show must not open the popup; this stays true even offline, where
    /// CheckForInternet has already shown an error.
    /// </summary>
    private bool CheckForVideo()
    {
        if (_mapPiece.type == PieceType.RewardedVideo && _mapPiece.PopupShown && EnoughTimePassed())
        {
            if (CheckForInternet())
            {
                ShowRewardedAd();
            }
            return true;
        }
        return false;
    }

    #region Show info

    private void SetVideoInfo()
    {
        TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTitle");
        // First visit: offers the video and marks the piece, and OK starts the ad. Later visits
        // show the cooldown countdown. The offer text joins three parts with no separator (text,
        // coin count, coins text), so spacing must come from the localized strings.
        if (!_mapPiece.PopupShown)
        {
            bonusItemsContainer.SetVideo(string.Format("{0}{1}{2}", SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoText"), Singleton<ServerConfig>.Instance.Config.Ads.VideoCoinsCount, SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTextCoins")));
            OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoWatch");
            _mapPiece.PopupShown = true;
            _mapPiece.UpdateState();
            onCloseAnim += ShowRewardedAd;
            CloseButton.gameObject.SetActive(true);
        }
        else
        {
            SetAppearWait();
        }
    }

    /// <summary>
    /// Offline, the popup just closes. Callback outcomes: loaded and succeeded gives the video
    /// reward; loaded but failed does nothing beyond analytics; not loaded while online still
    /// rewards through AfterVideo(false); not loaded and offline shows the no-internet message.
    /// Analytics records success only when loaded and success are both true.
    /// </summary>
    private void ShowRewardedAd()
    {
        if (!CheckForInternet())
        {
            Close();
            return;
        }
        Singleton<AdsController>.Instance.ShowVideoAd(
            (loaded, success) =>
            {
                if (loaded)
                {
                    if (success)
                    {
                        AfterVideo(true);
                    }
                }
                else if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    AfterVideo(false);
                }
                else
                {
                    AfterNoInternet();
                }
                Singleton<AnalyticsController>.Instance.RegisterResourceForVideo("Coins", loaded && success);
            });
    }

    /// <summary>
    /// Both outcomes store the server time under "LastInterstitialLaunch", which UpdateVideoTimer
    /// reads to compute the remaining wait.
    /// </summary>
    private void AfterVideo(bool videoShown)
    {
        if (videoShown)
        {
            SetAppearSuccessful();
        }
        else
        {
            SetAppearSuccessNoVideo();
        }

        PlayerPrefsUtils.SetDateTime("LastInterstitialLaunch", Singleton<ConsoleUtils>.Instance.ServerTime);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reappears with only the no-internet text and leaves the OK action as it was.
    /// </summary>
    private void AfterNoInternet()
    {
        Appear(null, null, false);
        TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTitle");
        bonusItemsContainer.SetVideo(SmartLocalization.LanguageManager.Instance.GetTextValue("util_NoInternet"));
    }

    private void SetAppearSuccessful()
    {
        // The coin animation on the map piece runs from onClose after the disappear animation.
        onClose += _mapPiece.AnimateCoinsAfterVideo;
        Close();
    }

    private void SetAppearSuccessNoVideo()
    {
        Appear(null, null, false);
        TitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTitle");
        bonusItemsContainer.SetVideo(SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoRewardNoAd"));
        OkButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("util_ok");
        // The reward is still given when no ad loaded. onCloseAnim is cleared, so OK simply closes
        // and the coins animate afterwards.
        onClose += _mapPiece.AnimateCoinsAfterVideo;
        onCloseAnim = null;
    }

    private void SetAppearWait()
    {
        bonusItemsContainer.SetVideo(SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTimer"));
        StartCoroutine(UpdateVideoTimer());
    }

    /// <summary>
    /// At the end of every frame: timeLeft = VideoCoinsDelay − (server time − last launch).
    /// Example: a 600 s delay with the last launch 450 s ago shows 150 s. At zero or below, the
    /// piece's video image is switched on, the ad starts and the loop ends. StopAllCoroutines in
    /// OnDisable also ends it.
    /// </summary>
    private IEnumerator UpdateVideoTimer()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            DateTime lastLaunchDate = PlayerPrefsUtils.GetDateTime("LastInterstitialLaunch");
            TimeSpan diff = Singleton<ConsoleUtils>.Instance.ServerTime.Subtract(lastLaunchDate);
            TimeSpan timeLeft = TimeSpan.FromSeconds(Singleton<ServerConfig>.Instance.Config.Ads.VideoCoinsDelay) - diff;
            if (timeLeft.TotalSeconds <= 0)
            {
                _mapPiece.SetVideoImage(true);
                ShowRewardedAd();
                yield break;
            }
            bonusItemsContainer.SetTextOnly(SmartLocalization.LanguageManager.Instance.GetTextValue("info_VideoTimer") + TimeFormatter.GetFormattedTime(timeLeft));
        }
    }

    #endregion Show info

    #region Logic
    /// <summary>
    /// Besides returning false offline, it shows an error popup on the map window as a side effect.
    /// </summary>
    private bool CheckForInternet()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MapWindow.Instance._messagePopup.PopupInfo(SmartLocalization.LanguageManager.Instance.GetTextValue("util_NoInternet"), SmartLocalization.LanguageManager.Instance.GetTextValue("util_error"), null, null);
            return false;
        }
        return true;
    }

    private bool EnoughTimePassed()
    {
        return MapWindow.Instance.RewardedVideoAvailable();
    }

    #endregion Logic

    #endregion Video
}
