/*
 * Keeps the player's lives count, regenerates one life per configured period up to the nominal
 * maximum, and runs an unlimited-lives mode for a granted number of seconds. Timing state lives in
 * PlayerPrefs as start times plus a stored duration, so the timers survive restarts and are
 * recomputed against ConsoleUtils.ServerTime. A LivesStartTime of DateTime.MinValue means no
 * regeneration is running. Count changes made by the increment, reduce, win, developer and
 * unlimited methods go through OnLivesChange, which raises LivesCountUpdated and starts the
 * LivesCountdown coroutine when a timer is needed. When its timer reaches zero, the countdown adds
 * a life or ends unlimited mode, and that calls OnLivesChange again.
 */
using UnityEngine;
using SmartLocalization;
using System;

public class LivesController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; other controllers reach the lives through it.
    /// </summary>
    public static LivesController Instance;

    public Action<LivesCountUpdateType> LivesCountUpdated;

    #region Public methods

    /// <summary>
    /// Each assignment is written to PlayerPrefs and saved at once.
    /// </summary>
    public int LivesCount { 
        get {
            return this.livesCount;
        }
        private set {
            this.livesCount = value;
            PlayerPrefs.SetInt("LivesCount", this.livesCount);
            PlayerPrefs.Save();
        }
    }

    public int NextLifeTimer { get; private set; }
	public bool IsLivesUnlimited { get; private set; }
    public int UnlimitedLivesTimer { get; private set; }

	#endregion

	#region Private fields

    private int livesCount;
    /// <summary>
    /// The nominal lives value is read once in Awake and used as the regeneration cap.
    /// RefillLivesRoutine reads the config value directly instead.
    /// </summary>
    private int cachedNominalLives;

	#endregion

    /// <summary>
    /// Tells LivesCountUpdated listeners what caused a change. NoEvent is sent after the focus
    /// refresh, when only the timers may have moved.
    /// </summary>
    public enum LivesCountUpdateType {
        NoEvent,
        AddedLive,
        AddedLives,
        RemovedLive,
        UnlimitedEnabled,
        UnlimitedDisabled,
        RestoredLives
    }

	#region Unity methods

	void Awake () {
		Instance = this;
        this.cachedNominalLives = Singleton<ServerConfig>.Instance.Config.Common.NominalLives;
        // With no saved count, the player starts at the nominal number.
        this.livesCount = PlayerPrefs.GetInt("LivesCount", this.cachedNominalLives);
	}

    void OnApplicationFocus(bool hasFocus) {
        // Unity also sends focus at startup, so this handles both launch and return from the
        // background. Unlimited mode is checked first because regeneration is skipped while it
        // lasts.
        if (hasFocus) {
            // proccessing after offline
            this.CheckLivesUnlimited();
            if (!this.IsLivesUnlimited) {
                this.CheckLivesTimerOnStart();
                if (this.LivesCount >= this.cachedNominalLives) {
                    PlayerPrefs.SetInt("LivesWasRestored", 1); //flag analytics
                }
            }
            this.CallUpdateLivesEvent(LivesCountUpdateType.NoEvent);
        }
    }

    #endregion

    #region Private methods

    private void CallUpdateLivesEvent(LivesCountUpdateType updateType) {
        if (this.LivesCountUpdated != null) {
            this.LivesCountUpdated(updateType);
        }
    }

    private void CheckLivesUnlimited() {
        DateTime unlimitedLivesStartTime = PlayerPrefsUtils.GetDateTime("UnlimitedLivesStartTime");
        // MinValue means no unlimited period is stored. Otherwise, a period that ran out while the
        // app was away is ended here.
        if (unlimitedLivesStartTime == DateTime.MinValue) {
            this.IsLivesUnlimited = false;
        } else {
            this.UpdateUnlimitedTimer();
            if (this.UnlimitedLivesTimer <= 0) {
                this.DisableUnlimitedLives();
            } else {
                this.IsLivesUnlimited = true;
                StartCoroutine(this.LivesCountdown());
            }
        }
    }

    private void CheckLivesTimerOnStart() {
        // At or above the cap there is nothing to regenerate, so the timer is cleared.
        if (this.LivesCount >= this.cachedNominalLives) {
            PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);
            return;
        }
        DateTime livesStartTime = PlayerPrefsUtils.GetDateTime("LivesStartTime");
        // Offline time is converted into whole lives, and the leftover seconds carry into the new
        // timer. Example: OneLiveTime 600, timer started 1500 s ago, 2 of 5 lives. Then
        // possibleLives is 2, the count becomes 4, the remainder is 1500 − 1200 = 300, and
        // LivesStartTime is set 300 s back.
        int secondsFromLastLive = (int)(Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime - livesStartTime).TotalSeconds;
        PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);
        ServerConfig.CommonSettingsDO common = Singleton<ServerConfig>.Instance.Config.Common;
        int possibleLives = secondsFromLastLive / common.OneLiveTime;
        // A negative count means the stored start lies after ServerTime. The method returns with
        // the timer already cleared.
        if (possibleLives < 0) {
            return;
        }
        int newLivesCount = this.LivesCount + possibleLives;
        if (newLivesCount < this.cachedNominalLives) { 
            this.LivesCount = newLivesCount;
            TimeSpan remainder = TimeSpan.FromSeconds(secondsFromLastLive - (common.OneLiveTime * possibleLives));
            PlayerPrefsUtils.SetDateTime("LivesStartTime", Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime - remainder);
            StartCoroutine(this.LivesCountdown());
        } else {
            // Reaching or passing the cap clamps the count to the cap, and no timer runs.
            this.LivesCount = this.cachedNominalLives;
            PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);
        }
    }

	private System.Collections.IEnumerator LivesCountdown() {
        // Recomputes five times a second from stored timestamps instead of counting down a local
        // value.
        while (true) {
            yield return new WaitForSeconds(0.2f);

            if (this.IsLivesUnlimited) {
                UpdateUnlimitedTimer();
                if (this.UnlimitedLivesTimer <= 0) {
                    this.DisableUnlimitedLives();
                    yield break;
                }
            } else {
                UpdateLiveTimer();
                if (this.NextLifeTimer <= 0) {
                    // The start time is cleared before IncrementLives. OnLivesChange then sees no
                    // running timer and, if the count is still below the cap, starts a fresh
                    // period.
                    PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);
                    if (this.LivesCount < this.cachedNominalLives) {
                        this.IncrementLives();
                    }
                    yield break;
                }
            }
        }
	}

    private void UpdateUnlimitedTimer() {
        int unlimitedSeconds = PlayerPrefs.GetInt("UnlimitedLivesSeconds");
        int usedSeconds = (int)(Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("UnlimitedLivesStartTime")).TotalSeconds;
        // Remaining time is the granted total minus the time since the start. Example: 3600
        // granted and 1000 elapsed gives 2600; zero or less ends the mode.
        this.UnlimitedLivesTimer = unlimitedSeconds - usedSeconds;
    }

    private void UpdateLiveTimer() {
        int usedSeconds = (int)(Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime - PlayerPrefsUtils.GetDateTime("LivesStartTime")).TotalSeconds;
        // Example: OneLiveTime 600 and 450 s since LivesStartTime gives 150.
        this.NextLifeTimer = Singleton<ServerConfig>.Instance.Config.Common.OneLiveTime - usedSeconds;
    }

    #endregion

	#region Public methods

    public void IncrementLives() {
        this.LivesCount++;
        this.OnLivesChange(LivesCountUpdateType.AddedLive);
    }

    public void RefillLives() {
        PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);

        StartCoroutine(RefillLivesRoutine());
    }

    private System.Collections.IEnumerator RefillLivesRoutine()
    {
        // Adds one life every 0.23 s until the configured nominal count. Each step raises
        // AddedLive, so listeners see the lives arrive one by one.
        while (Instance.LivesCount < Singleton<ServerConfig>.Instance.Config.Common.NominalLives)
        {
            IncrementLives();
            yield return new WaitForSeconds(0.23f);
        }
    }

    public void ReduceLives(bool force = false) {
        // In unlimited mode nothing changes. Otherwise the count drops by one, and analytics are
        // told once it reaches zero or below.
        if (!this.IsLivesUnlimited) {
            this.LivesCount--;
            this.OnLivesChange(LivesCountUpdateType.RemovedLive);

            if (this.LivesCount <= 0)
                Singleton<AnalyticsController>.Instance.RegisterNoLives();
        }
    }

    public void DeveloperLives(int amount)
    {
        // Sets an absolute count, which may exceed the cap; regeneration only runs below it.
        this.LivesCount = amount;
        this.OnLivesChange(LivesCountUpdateType.AddedLives);
    }

    /// <summary>
    /// Restored lives for WIN level.
    /// </summary>
    /// <param name="amount">Amount</param>
    public void WinLives(int amount)
    {
        // Zero is ignored, so no RestoredLives event is raised.
        if (amount == 0)
            return;

        this.LivesCount += amount;
        this.OnLivesChange(LivesCountUpdateType.RestoredLives);
    }

    private void OnLivesChange(LivesCountUpdateType updateType) {
        CallUpdateLivesEvent(updateType);
        // In unlimited mode a countdown is started to watch for expiry.
        if (this.IsLivesUnlimited) {
            StartCoroutine(this.LivesCountdown());
        } else {
            if (this.livesCount >= this.cachedNominalLives) {
                PlayerPrefs.SetInt("LivesWasRestored", 1); //flag analytics
            } else {
                DateTime livesStartTime = PlayerPrefsUtils.GetDateTime("LivesStartTime");
                // A timer starts only if none is running, so losing another life mid-period does
                // not restart the wait.
                if (livesStartTime == DateTime.MinValue) {
                    PlayerPrefsUtils.SetDateTime("LivesStartTime", Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime);
                    StartCoroutine(this.LivesCountdown());
                }
            }
        }
    }

    public void EnableUnlimitedLives(int seconds) {
        // Extending an active period adds to the stored total, still counted from the original
        // start. Example: 1800 s granted plus 3600 bought gives 5400.
        if (this.IsLivesUnlimited) {
            int unlimitedSeconds = PlayerPrefs.GetInt("UnlimitedLivesSeconds");
            PlayerPrefs.SetInt("UnlimitedLivesSeconds", unlimitedSeconds + seconds);
            this.UpdateUnlimitedTimer();
        } else {
            // reset regular lives counter
            this.IsLivesUnlimited = true;
            // Entering the mode fills lives to the cap and stops regeneration. Because ReduceLives
            // does nothing while the mode is on, the count is still at the cap when the mode ends.
            this.LivesCount = this.cachedNominalLives;
            PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.MinValue);

            // enable unlimited lives
            PlayerPrefsUtils.SetDateTime("UnlimitedLivesStartTime", Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime);
            PlayerPrefs.SetInt("UnlimitedLivesSeconds", seconds);
            this.UpdateUnlimitedTimer();

            this.OnLivesChange(LivesCountUpdateType.UnlimitedEnabled);
        }
    }

    private void DisableUnlimitedLives() {
        this.IsLivesUnlimited = false;
        PlayerPrefsUtils.DeleteDateTime("UnlimitedLivesStartTime");
        // -1 marks that no unlimited time is left. Both stored keys are removed with it.
        this.UnlimitedLivesTimer = -1;
        PlayerPrefs.DeleteKey("UnlimitedLivesSeconds");
        this.OnLivesChange(LivesCountUpdateType.UnlimitedDisabled);
    }

	#endregion
}
