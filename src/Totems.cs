/*
 * Runs a three-lane prize spin panel. StartRolling spends a spin, and ChoosePrize picks a prize
 * level and fills lanesPos with the tile each lane must show. Every lane then rolls to its tile
 * and reports back through OnRollEnd. The third report triggers SetEffect, which plays glows,
 * coins and sounds, then calls AnimEnd after one second to grant the prize. _prizeLevel is shared
 * across this whole chain and goes back to -1 only in AnimEnd. The Show/OnEnable/OnDisable trio
 * manages the panel's listeners and persists the spin total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.Events;

public class Totems : MonoBehaviour
{
    public static Totems Instance;

    [SerializeField]
    private GameObject totemsBase;
    [SerializeField]
    private GameObject totemsChains;
    [SerializeField]
    private GameObject totemsHand;

    [SerializeField]
    private List<TotemLane> lanes = new List<TotemLane>();

    [SerializeField]
    private Text spinsLeftText;

    [SerializeField]
    private Text shopButtonText;

    [SerializeField]
    private ParticleSystem coinsParticle;

    [SerializeField]
    private RectTransform backGlow;

    [SerializeField]
    private RectTransform baseObject;

    [SerializeField]
    private TotemPrizePopup prizePopup;

    [SerializeField]
    private RectTransform[] coinsMaxPrize;

    [SerializeField]
    private GameObject glowLeft;
    [SerializeField]
    private GameObject glowCenter;
    [SerializeField]
    private GameObject glowRight;

    [SerializeField]
    private RectTransform winGirlFirst;
    [SerializeField]
    private RectTransform winGirlSecond;

    [SerializeField]
    private TotemsBuy totemsBuy;

    [SerializeField]
    private GameObject arrows;

    [SerializeField]
    private TutorialTotemShow tutorialTotemChains;
    [SerializeField]
    private TutorialTotemShow tutorialTotem;

    public GameObject developerButton;

    /// <summary>
    /// Counts lanes that have finished rolling in the current spin. It resets to zero once all
    /// three report.
    /// </summary>
    private int _completedLanes;

    /// <summary>
    /// Target tile per lane, rewritten by the Generate* methods before each roll.
    /// </summary>
    private int[] lanesPos = { 1, 1, 1 }; 
    /// <summary>
    /// Particle counts used by AnimCoins: index 0 jackpot, 1 small coins, 2 minimum prize.
    /// </summary>
    private int[] _coinsAmount = { 35, 25, 12 };

    private int _prizeLevel = -1;
    /// <summary>
    /// Only values above zero override the next prize. ChoosePrize sets it to -1 after one use.
    /// </summary>
    private int _developPrize = -999;

    /// <summary>
    /// Total spins ever made, loaded here and saved in OnDisable. ChoosePrize uses it to force
    /// early wins.
    /// </summary>
    private int totalSpinsDone;

    float girlHiddenPos = -60f;
    float girlVisiblePos = 202f;

    void Awake()
    {
        Instance = this;

        totalSpinsDone = PlayerPrefs.GetInt("TotemSpinsMade", 0);

        // Shows the chains tutorial until its PlayerPrefs flag is set elsewhere.
        if (PlayerPrefs.GetInt("TutorialType" + TutorialType.TotemsChains, 0) == 0)
        {
            tutorialTotemChains.Show();
        }
    }

    public void OnEnable ()
    {
		WindowManager.Instance.OnTotemsPanelClose.AddListener(OnCloseButtonClick);
		PlayerData.Instance.UpdateSpinsCount += UpdateSpinsText;
        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
	}
	
	public void OnDisable ()
    {
        HideAnims();
        // Clears every listener on the close event, not only the one OnEnable added.
        WindowManager.Instance.OnTotemsPanelClose.RemoveAllListeners();
        // Persists the spin total so the forced-win checks in ChoosePrize carry over between
        // sessions.
        PlayerPrefs.SetInt("TotemSpinsMade", totalSpinsDone);
        PlayerData.Instance.UpdateSpinsCount -= UpdateSpinsText;
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
    }

    public void Show()
    {
        HideAnims();
        ClearEffect();
        UpdateShopButton();
        ClearGirls();

        UpdateSpinsText();
        CheckForNoSpins();

        gameObject.SetActive(true);
        WindowManager.Instance.SetCurrentWindow(WindowName.TOTEMS_PANEL);

        foreach (TotemLane t in lanes)
        {
            t.SetRandomPosition();
        }

        // Once the quest is done, the chains are removed and the base scales in over 0.5 s.
        // Otherwise it snaps to size instantly while the chains stay in place.
        if (PlayerPrefs.GetInt("TotemQuestComplete", 0) == 1)
        {
            HideChains(false);
            AnimateBase(false);
            ScreenLock.Instance.BrightenScreen(null, 0);
        }
        else
        {
			AnimateBase(true);
            ScreenLock.Instance.BrightenScreen();
        }

        developerButton.SetActive(Singleton<BuildTypeSettings>.Instance.developerBuild);
        Singleton<AnalyticsController>.Instance.RegisterOpenTotems();
    }

    public void HideChains (bool showTutorial)
    {
        if (showTutorial && PlayerPrefs.GetInt("TutorialType" + TutorialType.Totems, 0) == 0)
        {
            tutorialTotem.Show();
        }
        totemsChains.SetActive(false);
        spinsLeftText.gameObject.SetActive(true);
        totemsHand.SetActive(true);
    }

    void UpdateSpinsText ()
    {
        spinsLeftText.text = LanguageManager.Instance.GetTextValue("totem_Youhave") + PlayerData.Instance.SpinsCount;
        // Having spins hides the buy buttons, and CheckForNoSpins shows them again at zero.
        if (PlayerData.Instance.SpinsCount > 0) { totemsBuy.HideButtons(); }
    }

    void AnimateBase (bool immediately)
    {
        float time = (immediately) ? 0f : 0.5f;
        
        float normalScale = 0.88f;
        Vector3 baseScale = new Vector3(normalScale, normalScale, 1f);

        float screenRatio = WindowManager.Instance.ScreenRatio;
        // On screens wider than 1.7, the chains get 0.82/0.88 ≈ 0.93. That is the wide scale taken
        // relative to the base's normal 0.88.
        if (screenRatio > 1.7f)
        {
            float wideScale = 0.82f;
            float correctedScale = wideScale / normalScale;

            Vector3 chainsScale = new Vector3(correctedScale, correctedScale, 1f);
            LeanTween.scale(totemsChains, chainsScale, time).setEase(LeanTweenType.easeOutCubic);
        }
        LeanTween.scale(totemsBase, baseScale, time).setEase(LeanTweenType.easeOutCubic);
    }

    public void ClearGirls ()
    {
        LeanTween.moveX(winGirlFirst, girlHiddenPos, 0.2f).setEase(LeanTweenType.easeInCubic);
        LeanTween.moveX(winGirlSecond, girlHiddenPos, 0.2f).setEase(LeanTweenType.easeInCubic);
    }

    void SetGirls ()
    {
        // Level 0 or below shows no girl. Up to SmallCoins slides in the first girl, and any
        // higher level slides in the second.
        if (_prizeLevel > 0)
            if (_prizeLevel > (int)PrizeLevel.SmallCoins)
                LeanTween.moveX(winGirlSecond, girlVisiblePos, 0.4f).setEase(LeanTweenType.easeOutCubic);
            else
                LeanTween.moveX(winGirlFirst, girlVisiblePos, 0.4f).setEase(LeanTweenType.easeOutCubic);
    }

    void UpdateGlow(bool active)
    {
        glowLeft.SetActive(active);
        glowCenter.SetActive(active);
        glowRight.SetActive(active);
    }

    void UpdateShopButton ()
    {
        shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

    public void OnCloseButtonClick ()
    {
        WindowManager.Instance.SetCurrentWindow(WindowName.MAP_WINDOW);
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);
        // The panel deactivates only after the fade completes, through CloseTotems.
        ScreenLock.Instance.FadeScreen(CloseTotems);
    }

    void CloseTotems()
    {
        MapWindow.Instance.SetObjectStateForTotem(true);
        LeanTween.scale(totemsBase, Vector3.zero, 0);
        ScreenLock.Instance.BrightenScreen();
        gameObject.SetActive(false);
    }

    public void OnHandClick()
	{
        ClearGirls();

        arrows.SetActive(false);

        if (tutorialTotem.gameObject.activeSelf)
        {
            tutorialTotem.OnBackClick();
        }
	}

    public void SetDeveloperPrize (int num)
    {
        _developPrize = num;
    }

    public void StartRolling ()
    {
        // The argument is false. ScreenLock.Deactivate in AnimEnd releases this lock once the spin
        // is over.
        ScreenLock.Instance.Activate(false);
        HideAnims();
        PlayerData.Instance.SpinsCount--;
        // Incremented before ChoosePrize, so ChoosePrize's checks for 2 and 3 refer to the second
        // and third spins.
        totalSpinsDone++;
        ClearEffect();
        Singleton<AudioController>.Instance.PlayLooped(SoundType.TotemSpin);
        ChoosePrize();

        for (int i = 0; i < lanes.Count; i++)
        {
            // Each lane starts on its target tile. Lane i then rolls 2+i loops, so the lanes stop
            // left to right.
            lanes[i].SetRollPosition(lanesPos[i]);
            // The lambda reads _prizeLevel when each lane finishes, not when it is created.
            lanes[i].StartRolling(i, lanesPos[i], i, () => OnRollEnd(_prizeLevel));
        }
    }

    void ChoosePrize()
    {
        _prizeLevel = GetPrizeLevel();

        if (_developPrize > 0)
        {
            _prizeLevel = _developPrize;
            _developPrize = -1;
        }

        // The second spin wins LotsOfLives half the time. On a win, adding 10 skips the guaranteed
        // win on the third spin.
        if (totalSpinsDone == 2)
        {
            int isRandom = UnityEngine.Random.Range(0, 2);
            _prizeLevel = (isRandom == 1) ? (int)PrizeLevel.LotsOfLives : _prizeLevel;
            if (_prizeLevel == (int)PrizeLevel.LotsOfLives)
            {
                totalSpinsDone += 10; // If we got the best prize then next spin will be normal
            }
        }
        else if (totalSpinsDone == 3)
        {
            // If the second spin missed, the third spin is forced to LotsOfLives.
            _prizeLevel = (int)PrizeLevel.LotsOfLives;
        }

        Debug.Log("prizeLevel = " + _prizeLevel);
        switch ((PrizeLevel)_prizeLevel)
        {
            case PrizeLevel.SmallReverse: GenerateSmallPrize(RollItem.Reverse); break;
            case PrizeLevel.SmallMagnet: GenerateSmallPrize(RollItem.Magnet); break;
            case PrizeLevel.SmallHammer: GenerateSmallPrize(RollItem.Hammer); break;
            case PrizeLevel.SmallShuffle: GenerateSmallPrize(RollItem.Shuffle); break;
            case PrizeLevel.SmallLives: GenerateSmallPrize(RollItem.Lives); break;
            case PrizeLevel.SmallSpins: GenerateSmallPrize(RollItem.Spins); break;
            case PrizeLevel.SmallCoins: GenerateSmallPrize(RollItem.Coins); break;
            case PrizeLevel.LotsOfReverse: GenerateBigPrize(RollItem.Reverse); break;
            case PrizeLevel.LotsOfMagnet: GenerateBigPrize(RollItem.Magnet); break;
            case PrizeLevel.LotsOfHammer: GenerateBigPrize(RollItem.Hammer); break;
            case PrizeLevel.LotsOfShuffle: GenerateBigPrize(RollItem.Shuffle); break;
            case PrizeLevel.LotsOfLives: GenerateBigPrize(RollItem.Lives); break;
            case PrizeLevel.LotsOfSpins: GenerateBigPrize(RollItem.Spins); break;
            case PrizeLevel.LotsOfCoins: GenerateBigPrize(RollItem.Coins); break;
            // Any level not listed, including 0 and out-of-range values from config or the
            // developer override, shows three different tiles.
            default: GenerateMinimumPrize(); break;
        }

    }


    int GetPrizeLevel()
    {
        // Turns the configured chances into running totals. Chances {5,3,2} give {5,8,10}, and a
        // draw of 6 returns index 1. An empty chances array throws at range[0].
        var range = new float[Singleton<ServerConfig>.Instance.Config.Totems.PrizeChances.Length];
        range[0] = Singleton<ServerConfig>.Instance.Config.Totems.PrizeChances[0];
        for (int i = 1; i < range.Length; i++)
        {
            range[i] = range[i - 1] + Singleton<ServerConfig>.Instance.Config.Totems.PrizeChances[i];
        }

        // The float Range can return the maximum itself. Then no total is greater and the method
        // returns range.Length.
        float random = UnityEngine.Random.Range(0, range[range.Length - 1]);
        for (int i = 0; i < range.Length; i++)
        {
            if (random < range[i])
            {
                return i;
            }
        }

        return range.Length;
    }
    
    void GenerateMinimumPrize() 
    {
        // Picks three distinct tiles from 1 to 6, so no two lanes match.
        lanesPos[0] = UnityEngine.Random.Range(1, 7);
        do lanesPos[1] = UnityEngine.Random.Range(1, 7); while(lanesPos[1] == lanesPos[0]);
        do lanesPos[2] = UnityEngine.Random.Range(1, 7); while (lanesPos[2] == lanesPos[1] || lanesPos[2] == lanesPos[0]);
    }

    void GenerateSmallPrize(RollItem prizeItem)
    {
        lanesPos[0] = ((int)prizeItem);
        lanesPos[1] = ((int)prizeItem);
        // The first two lanes show the prize item and the third is redrawn until it differs.
        do lanesPos[2] = UnityEngine.Random.Range(1, 7); while (lanesPos[2] == lanesPos[1]);
    }

    void GenerateBigPrize(RollItem prizeItem) 
    {
        lanesPos[0] = ((int)prizeItem);
        lanesPos[1] = ((int)prizeItem);
        lanesPos[2] = ((int)prizeItem);
    }

    void OnRollEnd(int prizeLevel)
    {
        _completedLanes++;

        // Effects start only after the third lane finishes, and the counter then resets for the
        // next spin.
        if (_completedLanes >= 3)
        {
            _completedLanes = 0;
            SetEffect();
        }
    }

    public void GetMoreSpins ()
    {
        ClearEffect();
    }

   
    public void OnShopButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick, false);
        ClearGirls();
        WindowManager.Instance.LoadSceneWithFadeAdditive("Shop");
        Singleton<AnalyticsController>.Instance.RegisterOpenStore("Shop", "Totems");
        WindowManager.Instance.SetCurrentWindow(WindowName.SHOP_WINDOW_FROM_MAP);
    }

    //--------------------

    void SetEffect()
    {
        SetGirls();

        // Set to loop here. AnimCoins turns looping off after its delay so the burst winds down.
        coinsParticle.loop = true;
        switch ((PrizeLevel)_prizeLevel)
        {
            case PrizeLevel.SmallReverse:
            case PrizeLevel.SmallMagnet:
            case PrizeLevel.SmallHammer:
            case PrizeLevel.SmallShuffle:
            case PrizeLevel.SmallLives:
            case PrizeLevel.SmallSpins:
                UpdateGlow(true);
                break;
            case PrizeLevel.SmallCoins:
                AnimCoins(1, 1f);
                UpdateGlow(true);
                break;
            case PrizeLevel.LotsOfReverse:
            case PrizeLevel.LotsOfMagnet:
            case PrizeLevel.LotsOfHammer:
            case PrizeLevel.LotsOfShuffle:
            case PrizeLevel.LotsOfLives:
            case PrizeLevel.LotsOfSpins:
                UpdateGlow(true);
                AnimateBackGlow();
                break;
            case PrizeLevel.LotsOfCoins:
                AnimJackPot();
                break;
            default: // MinimumPrize
                AnimCoins(2, 0.5f);
                break;
        }
        // The shake and the one-second AnimEnd call both run off LeanTween timers after the lanes
        // have settled.
        LeanTween.delayedCall(0.3f, TotemShake);

        // MinimumPrize plays the coin sound. Any other level below LotsOfCoins plays TotemWinMax,
        // and LotsOfCoins or higher plays TotemWinBasic.
        if (_prizeLevel == (int)PrizeLevel.MinimumPrize)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.GetCoin, false);
        }
        else if (_prizeLevel < (int)PrizeLevel.LotsOfCoins)
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.TotemWinMax, false);
        }
        else
        {
            Singleton<AudioController>.Instance.PlaySound(SoundType.TotemWinBasic, false);
        }


        Singleton<AnalyticsController>.Instance.RegisterTotemsResult(_prizeLevel.ToString());

        LeanTween.delayedCall(1f, AnimEnd);
	}

    void AnimEnd()
    {
        ScreenLock.Instance.Deactivate();

        CheckForNoSpins();

        // Positive levels open the prize popup. Anything else adds the configured minimal coin
        // reward straight to the player.
        if (_prizeLevel > 0)
        {
            prizePopup.Show((PrizeLevel)_prizeLevel);
        }
        else
        {
            PlayerData.Instance.CoinsCount += Singleton<ServerConfig>.Instance.Config.Totems.MinimalCoinsReward;
        }

        // Clears the level so that effects and girls from this spin cannot apply to the next one.
        _prizeLevel = -1;
        arrows.SetActive(true);
		
		Singleton<SyncController>.Instance.SendHints();
    }

    public void CheckForNoSpins ()
    {
        // At zero spins, offers the buy buttons and clears the spins count text.
        if (PlayerData.Instance.SpinsCount <= 0)
        {
            totemsBuy.ActivateButtons();
            spinsLeftText.text = string.Empty;
        }
    }

    void AnimJackPot ()
    {
        AnimCoins(0, 2f);
        AnimateMaxPrizeCoins();
        UpdateGlow(true);
        AnimateBackGlow();
    }

    void TotemShake()
    {
        // Squashes the base to 0.82 in 0.05 s, then bounces it to 0.888 after 0.06 s.
        LeanTween.scale(baseObject, new Vector2(0.82f, 0.82f), 0.05f);
        LeanTween.scale(baseObject, new Vector2(0.888f, 0.888f), 0.75f).setEase(LeanTweenType.easeOutBounce).setDelay(0.06f);
    }

    void AnimateBackGlow()
    {
        // Fades in over 0.1 s and turns -20° over 3 s. It fades out from 2.7 s to 3.0 s, and the
        // rotation snaps back at 3.1 s.
        LeanTween.alpha(backGlow, 1f, 0.1f);
        LeanTween.rotateZ(backGlow.gameObject, -20, 3f);
        LeanTween.alpha(backGlow, 0f, 0.3f).setDelay(2.7f);
        LeanTween.rotateZ(backGlow.gameObject, 0, 0).setDelay(3.1f);
    }

    void AnimateMaxPrizeCoins()
    {
        float delay = 0.7f;
        for (int i = 0; i < coinsMaxPrize.Length; i++)
        {
            RectTransform sheet = coinsMaxPrize[i];
            Vector2 origPos = sheet.anchoredPosition;
            // Each sheet moves to its mirrored y, starting 0.7 s after the one before, and then
            // snaps back. The closure captures that iteration's sheet and origPos.
            LeanTween.moveY(sheet, origPos.y * -1, 2f).setDelay(delay * i).setOnComplete(() =>
            {
                sheet.anchoredPosition = origPos;
            });
        }
    }

    void HideAnims()
    {
        Singleton<AudioController>.Instance.StopLooped(SoundType.TotemCoins);
        // Cancels any running back-glow tweens and hides the glow at once, so a new spin starts
        // clean.
        LeanTween.cancel(backGlow.gameObject);
        LeanTween.alpha(backGlow, 0f, 0f);
    }


    void AnimCoins(int effectNum, float delayOff)
    {
        // effectNum indexes _coinsAmount: 0 jackpot, 1 small coins, 2 minimum prize.
        coinsParticle.maxParticles = _coinsAmount[effectNum];
        ParticleSystem.EmissionModule em = coinsParticle.emission;
        ParticleSystem.MinMaxCurve minMaxCurve = em.rate;
        // The emission rate's upper bound is set equal to the particle cap, so both come from one
        // _coinsAmount entry.
        minMaxCurve.constantMax = coinsParticle.maxParticles;
        em.rate = minMaxCurve;
        coinsParticle.Play();

        LeanTween.delayedCall(delayOff, () =>
        {
            coinsParticle.loop = false;
        });
    }

    void ClearEffect()
    {
        coinsParticle.Stop();
        UpdateGlow(false);
    }
}
