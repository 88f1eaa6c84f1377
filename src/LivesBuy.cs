/*
 * Drives the lives popup, which refills lives for coins, sells timed unlimited lives and grants
 * one life for a rewarded video. Show builds the unlimited buttons and prepares a video ad. It
 * picks the refill layout or the unlimited-only layout by comparing the lives count with the
 * nominal maximum. While the popup is enabled and lives are below the maximum, a coroutine
 * refreshes the next-life countdown and the refill price until lives are full. On the first
 * opening with no lives a tutorial appears, and during it the refill is free and completes the
 * tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LivesBuy : PopupBase {

    [SerializeField] private TutorialLives tutorialLives;

    [SerializeField] private GameObject unlimText;
    [SerializeField] private Text timeLeftText;

    [SerializeField] private GameObject buttonsContainer;
    [SerializeField] private GameObject forVideoBtn;
    [SerializeField] private Text buyCostText;
    [SerializeField] private Text shopButtonText;
    [SerializeField] private Animator animator;
    [SerializeField] private Text livesCountText;

    [SerializeField] private Text[] unlimDurationText;
    [SerializeField] private Text[] unlimCostText;

    /// <summary>
    /// SetLivesCost caches this and OnRefillButtonClick charges it, so the price paid is the last
    /// one displayed. The tutorial path leaves it unchanged.
    /// </summary>
    private int _refillCost;

    public void Show() {
        Appear(null, CheckAndShowTutorial);

        SetUnlimButtons();
        UpdateAppearance();
        this.UpdateLivesInternal();

        WindowManager.Instance.SetCurrentWindow(WindowName.BUY_LIVES_PANEL);

        AdsController.Instance.PrepareVideoAd();
    }

    private void UpdateAppearance() {
        // At or above the nominal count there is nothing to refill, so only the unlimited offers
        // remain. With a nominal 5, having 5 lives gives the unlimited-only layout and having 4
        // gives the refill layout.
        if (LivesController.Instance.LivesCount >= ServerConfig.Instance.Config.Common.NominalLives) {
            SetForUnlimOnly();
        }
        else {
            SetForRefill();
        }
    }

    private void CheckAndShowTutorial() {
        // GetInt returns 0 when the key is missing, so the tutorial shows until
        // OnRefillButtonClick stores 1 under the same key.
        if (LivesController.Instance.LivesCount < 1 && PlayerPrefs.GetInt("TutorialType" + TutorialType.Lives) == 0) {
            this.tutorialLives.Show();
        }
    }


    private void SetForRefill() {
        this.buttonsContainer.SetActive(true);
        this.timeLeftText.gameObject.SetActive(true);

        this.unlimText.SetActive(false);
        SetLivesCost();

        // The video button needs both the server switch and a positive LivesWasRestored flag.
        // Within this class, only AfterVideo writes the flag, setting it back to 0.
        this.forVideoBtn.SetActive(ServerConfig.Instance.Config.Ads.VideoLivesEnabled && PlayerPrefs.GetInt("LivesWasRestored", 0) > 0);
    }

    private void SetForUnlimOnly() {
        this.buttonsContainer.SetActive(false);
        this.timeLeftText.gameObject.SetActive(false);

        this.unlimText.SetActive(true);
    }

    public void OnEnable() {
        // The timers start only below the maximum. OnDisable stops them with StopAllCoroutines, so
        // reopening the popup starts fresh ones.
        if(LivesController.Instance.LivesCount < ServerConfig.Instance.Config.Common.NominalLives)
        {
            this.StartCoroutine(ShowTimer());
            this.StartCoroutine(AlignCountdownText());
        }
        WindowManager.Instance.OnBuyLivesPanelClose.AddListener(this.Close);
        this.UpdateShopButton();
        PlayerData.Instance.UpdateCoinsCount += UpdateShopButton;
        LivesController.Instance.LivesCountUpdated += this.UpdateLivesCountText;
    }

    public void OnDisable() {
        this.StopAllCoroutines();
        WindowManager.Instance.OnBuyLivesPanelClose.RemoveAllListeners();
        PlayerData.Instance.UpdateCoinsCount -= UpdateShopButton;
        LivesController.Instance.LivesCountUpdated -= this.UpdateLivesCountText;
    }

    /// <summary>
    /// An added life plays the animation and updates the number shortly after. Any other update
    /// type refreshes the number at once.
    /// </summary>
    private void UpdateLivesCountText(LivesController.LivesCountUpdateType updateType){
        if(updateType == LivesController.LivesCountUpdateType.AddedLive){
            this.AnimateAddLife();
        }else{
            this.UpdateLivesInternal();
        }
    }

    private void UpdateLivesInternal() {
        // With unlimited lives the count text keeps its previous value.
        if (LivesController.Instance.IsLivesUnlimited)
            return;
        this.livesCountText.text = LivesController.Instance.LivesCount.ToString();
    }

    private void AnimateAddLife(){
        this.animator.Play("AddOneLife");
        // Invoke finds the method by its name string, so renaming UpdateLivesInternal breaks this
        // call without a compile error.
        this.Invoke("UpdateLivesInternal", 0.1f);
    }


    public void OnApplicationPause(bool pause){
        if(pause){
            this.Disappear();
        }
    }

    /// <summary>
    /// Every 0.2 s the countdown and the refill price are recomputed, because lives may regenerate
    /// while the popup is open. For example, a NextLifeTimer of 125 shows the new-life text
    /// followed by 125 seconds as formatted by TimeFormatter. Once lives reach the maximum, the
    /// layout switches to unlimited-only and the loop ends.
    /// </summary>
    private IEnumerator ShowTimer(){
        while(true)
        {
            yield return new WaitForSeconds(0.2f);
            if (LivesController.Instance.LivesCount < ServerConfig.Instance.Config.Common.NominalLives)
            {
                // A timer of zero or less leaves the previous countdown text in place.
                if (LivesController.Instance.NextLifeTimer > 0) timeLeftText.text = LanguageManager.Instance.GetTextValue("livesbuy_Newlife") + TimeFormatter.GetFormattedTime(System.TimeSpan.FromSeconds(LivesController.Instance.NextLifeTimer));
                SetLivesCost();
            }else{ 
                SetForUnlimOnly();
                yield break;
            }
        }
    }

    /// <summary>
    /// After a short wait, the pivot moves to the left edge. One frame later x is set to minus half
    /// the width, so the rect still spans the same area centred on its anchor, but its left edge
    /// now holds still. A width of 200 gives x = -100.
    /// </summary>
    private IEnumerator AlignCountdownText() {
        yield return new WaitForSeconds(0.3f);
        timeLeftText.rectTransform.pivot = new Vector2(0, 0.5f);
        yield return new WaitForEndOfFrame();
        timeLeftText.rectTransform.anchoredPosition = new Vector2(-1 * timeLeftText.rectTransform.sizeDelta.x/2, timeLeftText.rectTransform.anchoredPosition.y);
        
    }

    private void SetLivesCost() {
        // While the tutorial is showing, the price reads 0, because the tutorial refill is free.
        if(this.tutorialLives.isActiveAndEnabled) {
            this.buyCostText.text = "0";
            return;
        }
        var cfg = ServerConfig.Instance.Config;
        // The price per missing life is multiplied by the number of missing lives. LivesCost 10, a
        // nominal 5 and 2 lives give 10 * 3 = 30.
        this._refillCost = cfg.Prices.LivesCost * (cfg.Common.NominalLives - LivesController.Instance.LivesCount);
        this.buyCostText.text = this._refillCost.ToString();
    }

    private void SetUnlimButtons() {
        // The loop is fixed at three, so both text arrays and both server arrays need at least
        // three entries. Index i here matches the num that OnUnlimButtonClick receives.
        for (int i = 0; i < 3; i++) {
            this.unlimCostText[i].text = ServerConfig.Instance.Config.Prices.UnlimitedLivesCost[i].ToString();
            this.unlimDurationText[i].text = TimeFormatter.GetShortFormattedTime(ServerConfig.Instance.Config.Common.UnlimitedLivesDuration[i]);
        }
    }

    public void OnCloseButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        Close();
    }

    private void Close() {
        this.Disappear();
    }

    public void OnRefillButtonClick() {
        // The tutorial refill costs nothing, stores the completion flag that CheckAndShowTutorial
        // reads and switches to the unlimited-only layout.
        if(this.tutorialLives.isActiveAndEnabled) {
            this.tutorialLives.Hide();
            PlayerPrefs.SetInt("TutorialType" + TutorialType.Lives, 1);
            AnalyticsController.Instance.RegisterTutorialCompleted("Lives");
            AudioController.Instance.PlaySound(SoundType.ButtonClick);
            LivesController.Instance.RefillLives();
            SetForUnlimOnly();
        }
        else if (PlayerData.Instance.CoinsCount >= this._refillCost) {
            AudioController.Instance.PlaySound(SoundType.ButtonClick);
            LivesController.Instance.RefillLives();
            PlayerData.Instance.CoinsCount -= _refillCost;
            AnalyticsController.Instance.RegisterLivesRestored();
            SetForUnlimOnly();
        }
        else {
            OnShopButtonClick();
        }
    }

    public void OnUnlimButtonClick(int num) {
        // num selects the same entry in both the cost and duration arrays; num 1 charges
        // UnlimitedLivesCost[1] for UnlimitedLivesDuration[1].
        if (PlayerData.Instance.CoinsCount >= ServerConfig.Instance.Config.Prices.UnlimitedLivesCost[num]) {
            AudioController.Instance.PlaySound(SoundType.ButtonClick);
            LivesController.Instance.EnableUnlimitedLives(ServerConfig.Instance.Config.Common.UnlimitedLivesDuration[num]);
            PlayerData.Instance.CoinsCount -= ServerConfig.Instance.Config.Prices.UnlimitedLivesCost[num];
            Close();
        }
        else {
            OnShopButtonClick();
        }
    }

    public void ShowRewardedAd() {
        // The offline check comes before the ad request, so no ad is requested without a
        // connection.
        if(!CheckForInternet()) {
            return;
        }
        // A loaded ad grants a life only if it completed. An ad that failed to load while online
        // still grants the life through AfterVideo(false), which also shows a no-ad message. One
        // that failed while offline shows the no-internet popup instead. Analytics counts a
        // success only when both flags are true.
        AdsController.Instance.ShowVideoAd((loaded, success) => {
            if(loaded) {
                if(success) {
                    AfterVideo(true);
                }
            }
            else {
                if(Application.internetReachability == NetworkReachability.NotReachable) {
                    ShowPopup(LanguageManager.Instance.GetTextValue("util_NoInternet"), LanguageManager.Instance.GetTextValue("util_error"));
                }
                else {
                    AfterVideo(false);
                }
            }
            AnalyticsController.Instance.RegisterResourceForVideo("Lives", loaded && success);
        });
    }

    private void AfterVideo(bool videoShown) {
        // After LivesWasRestored is cleared, UpdateAppearance either rebuilds the refill layout
        // without the video button or, if this life filled the count, switches to unlimited-only.
        LivesController.Instance.IncrementLives();
        PlayerPrefs.SetInt("LivesWasRestored", 0);
        PlayerPrefs.Save();

        this.UpdateAppearance();

        if(!videoShown)
        {
            this.ShowPopup(LanguageManager.Instance.GetTextValue("info_VideoRewardNoAd"),
                        LanguageManager.Instance.GetTextValue("util_error"));
        }
    }

    private void ShowPopup(string message, string title) {
        // On the Map scene the message goes to the map window's popup, and on any other scene to
        // the levels window's popup.
        if(SceneManager.GetActiveScene().name == "Map") {
            MapWindow.Instance._messagePopup.PopupInfo(message, title);
        }
        else {
            LevelsWindow.Instance._messagePopup.PopupInfo(message, title);
        }
    }

    private bool CheckForInternet() {
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            ShowPopup(LanguageManager.Instance.GetTextValue("util_NoInternet"), LanguageManager.Instance.GetTextValue("util_error"));
            return false;
        }
        return true;
    }

    private void UpdateShopButton() {
        shopButtonText.text = PlayerData.Instance.CoinsCount.ToString();
    }

    public void OnShopButtonClick() {
        // The shop opens over the map or the levels, whichever scene the popup is on.
        if (SceneManager.GetActiveScene().name == "Map") {
            MapWindow.Instance.OnShopButtonClick("LivesMap");
        }
        else {
            LevelsWindow.Instance.OnShopButtonClick("LivesLeves");
        }
    }
}
