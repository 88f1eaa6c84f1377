/*
 * Shows a timed daily goal: a count of passed levels, kept on OffersController, fills a vertical
 * bar toward prize chests at thresholds from the server config. ActivateDailyGoal must run first.
 * Its Init picks the state (off, waiting between goals or active), starts, restarts or keeps the
 * goal by its stored start and finish times, and counts one more passed level. UpdateAppearance
 * then lays out grades and chests, and AnimateProgress or SetFinalState carry the bar from the old
 * count to the new one and hand out any prize reached. Between goals a coroutine counts down until
 * a fresh, empty goal is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class DailyGoalPanel : MonoBehaviour
{
	/// <summary>
	/// Chosen by Init; OnEnable and UpdateAppearance branch on it.
	/// </summary>
	public DailyGoalState currentState;
    
	public GameObject contentHolder;
	public Text timeTillNext;
	public Text timeLeftText;
	public Image progressBar;
	public RectTransform progressBarTransform;

	/// <summary>
	/// Local x positions: OnDisable snaps the panel to startPos and OnEnable slides it to endPos,
	/// so each enable plays the slide-in again.
	/// </summary>
	private const float startPos = -500f;
	private const float endPos = -355.5f;

	private Coroutine nextGoalCoroutine;

	public List<DailyGoalPrize> prizes;
	public GameObject[] grades;

	/// <summary>
	/// Passed-level count before this activation's increment; the bar animates from here, and
	/// SetChests tests thresholds against it.
	/// </summary>
	private int PreviousPassedLevels;

	private OffersController OffersController;

	/// <summary>
	/// Prize reached by this activation, set by SetChests; unlockedPrizeIndex is its 1-based
	/// position in LevelsToPrize, -1 when none.
	/// </summary>
	private DailyGoalPrize unlockedPrize;
	private string unlockedPrizePackId;
	private int unlockedPrizeIndex;
	
	private float initialPanelScale;

	public static DailyGoalPanel Instance;

	private void Awake()
	{
		DailyGoalPanel.Instance = this;
	}
	
	public bool IsDailyGoalActive()
	{
		return currentState == DailyGoalState.Active;
	}

	public void ActivateDailyGoal()
	{
		// Init reads OffersController, so it has to be assigned first.
		this.OffersController = Singleton<OffersController>.Instance;

		this.Init();

		// The panel stays hidden when the goal is disabled or not yet reached. The scale stored
		// here is what PanelShake and SetFinalState return to.
		if (currentState != DailyGoalState.NotActivated)
		{
			this.gameObject.SetActive(true);
			initialPanelScale = this.transform.localScale.x;
		}
	}

	private void OnEnable()
	{
		LeanTween.moveLocalX(gameObject, endPos, 0.4f);

		if (currentState == DailyGoalState.BetweenGoals)
		{
			nextGoalCoroutine = StartCoroutine(NextGoalTimer());
		}
	}

	private void OnDisable()
	{
		LeanTween.moveLocalX(gameObject, startPos, 0f);

		StopAllCoroutines();
		nextGoalCoroutine = null;

		gameObject.SetActive(false);
	}
	
	private bool IsDailyGoalReadyStartFirstTime()
	{
		// Only episode 0 is gated: there a selected level below StartLevel keeps the goal off,
		// while any other episode passes.
		bool isCustomStart = GameStateManager.Instance.SelectedEpisodeId == 0;
		if (isCustomStart && GameStateManager.Instance.SelectedLevel < Singleton<ServerConfig>.Instance.Config.DailyGoal.StartLevel)
		{
			return false;
		}

		return true;
	}

	private void Init()
	{
		if (!Singleton<ServerConfig>.Instance.Config.DailyGoal.Enabled)
		{
			this.currentState = DailyGoalState.NotActivated;
			return;
		}

		if (!this.IsDailyGoalReadyStartFirstTime())
		{
			this.currentState = DailyGoalState.NotActivated;
			return;
		}

		// A finished goal waits DelayBetween seconds from its finish. With a delay of 3600 and
		// 1000 elapsed it stays BetweenGoals and returns before any level is counted; once the
		// delay is over a new goal starts.
		if (this.OffersController.IsDailyGoalFinished)
		{
			if (this.OffersController.SecondsSinceDailyGoalLastFinish < Singleton<ServerConfig>.Instance.Config.DailyGoal.DelayBetween)
			{
				currentState = DailyGoalState.BetweenGoals;
				UpdateAppearance();
				return;
			}

			this.StartDailyGoal();
		}
		else if (this.OffersController.IsDailyGoalStarted)
		{
			// A started goal that has outlived Duration counts as failed and restarts at zero;
			// otherwise it simply continues.
			if (this.OffersController.SecondsSinceDailyGoalLastStart >= Singleton<ServerConfig>.Instance.Config.DailyGoal.Duration)
			{
				this.ResetDailyGoal();
			}
		}
		else
		{
			this.StartDailyGoal();
		}
		
		currentState = DailyGoalState.Active;

		// Snapshot taken before the increment, because this activation counts the current level:
		// with 4 stored, previous is 4 and current becomes 5.
		this.PreviousPassedLevels = this.OffersController.DailyGoalPassedLevels;

		this.OffersController.DailyGoalPassedLevels++;
		Singleton<AnalyticsController>.Instance.RegisterDailyGoalLevel(this.OffersController.DailyGoalPassedLevels);

		this.UpdateAppearance();
	}

	private void UpdateAppearance()
	{
		if (currentState == DailyGoalState.BetweenGoals)
		{
			contentHolder.SetActive(false);
			timeTillNext.gameObject.SetActive(true);
			UpdateDailyGoalNextTimerText();
			return;
		}

		timeTillNext.gameObject.SetActive(false);
        
		// Remaining seconds: Duration minus the time since the goal started.
		var timeLeftInSeconds = Singleton<ServerConfig>.Instance.Config.DailyGoal.Duration - this.OffersController.SecondsSinceDailyGoalLastStart;
		this.timeLeftText.text = TimeFormatter.GetShortFormattedTime(timeLeftInSeconds);
		
		SetGradesAndProgress();
		SetChests();
	}

	private void SetGradesAndProgress()
	{
		// Grades are spaced evenly along the bar. A height of 300 and a last threshold of 15 give
		// a step of 20, putting grades[1..14] at y 20..280. Grades at prize levels are hidden
		// because a chest stands there, so grades needs at least numLevels entries.
		float height = progressBarTransform.rect.height;
		int numLevels = Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Last();
		float step = height / numLevels;

		for (int i = 1; i < numLevels; i++)
		{
			grades[i].transform.localPosition = new Vector2(0f, step * i);
			grades[i].SetActive(!Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Contains(i));
		}

		// For example, 6 previous levels of 15 fill 0.4.
		SetFillProgress(1f * PreviousPassedLevels / numLevels);
	}

	private void SetChests()
	{
		foreach (var prize in this.prizes)
		{
			prize.SetDisabled();
		}

		unlockedPrize = null;
		unlockedPrizePackId = null;
		unlockedPrizeIndex = -1;

		// Only the last three thresholds get chests, in prizes[0..2]. With five thresholds, i=4
		// maps to prizes[2] and i=2 to prizes[0], and at i=1 the check below ends the method.
		var prizesCount = Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Length;
		for (int i = prizesCount - 1; i >= 0; i--)
		{
			if (prizesCount - i > 3)
			{
				return;
			}
			
			int level = Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize[i];
			var prize = this.prizes[3 + i - prizesCount];
			prize.LevelsToReach = level;

			// Thresholds met before this level show as received. A threshold equal to the new
			// count is the one just unlocked, and its pack is picked at random here.
			if (PreviousPassedLevels >= level)
			{
				prize.SetReceived();
			}
			else
			{
				prize.SetNotReached();
				if (Singleton<OffersController>.Instance.DailyGoalPassedLevels == prize.LevelsToReach)
				{
					unlockedPrize = prize;
					unlockedPrizePackId = RandomBonusId(Singleton<ServerConfig>.Instance.Config.DailyGoal.Prizes[i]);
					unlockedPrizeIndex = i + 1;
					
					Singleton<AnalyticsController>.Instance.RegisterDailyGoalPrize(unlockedPrizePackId);
				
					// Reaching the last entry of prizes ends the goal. Its finish time is
					// recorded, so the next Init waits DelayBetween.
					if (prize == this.prizes.Last())
					{
						this.FinishDailyGoal();
					}
				}
			}

			// Each chest except the one for the top threshold sits 12 units above the grade at its
			// level.
			if (i != Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Length - 1)
			{
				prize.RectTransform.localPosition = new Vector3(0f, grades[level].transform.localPosition.y + 12f, 0f);
			}
		}
	}

	/// <summary>
	/// Clears the count and the finish time and stamps the server time as the start, so the next
	/// Init sees a running goal.
	/// </summary>
	private void StartDailyGoal()
	{
		this.OffersController.DailyGoalPassedLevels = 0;
		this.OffersController.RemoveDailyGoalFinishedTime();
		this.OffersController.DailyGoalStartedTime = Singleton<BraviNor.ConsoleUtils>.Instance.ServerTime;
	}

	private void ResetDailyGoal()
	{
		// Reports the count reached before it is zeroed.
		Singleton<AnalyticsController>.Instance.RegisterDailyGoalFail(this.OffersController.DailyGoalPassedLevels);
		this.StartDailyGoal();
	}

	private void FinishDailyGoal()
	{
		this.OffersController.RemoveDailyGoalStartedTime();
		this.OffersController.DailyGoalFinishedTime = Singleton<BraviNor.ConsoleUtils>.Instance.ServerTime;
	}

	/// <summary>
	/// Tweens the fill from the previous to the current count over 0.3s. If a prize was unlocked,
	/// its unlock animation plays first, and completedCallback then gets the pack id, the 1-based
	/// index and completedCallbackParam; otherwise it gets null and -1. A null callback is skipped.
	/// </summary>
	public void AnimateProgress(Action<string, int, Action> completedCallback, Action completedCallbackParam)
	{
		float numLevels = Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Last();
		LeanTween.value(gameObject,
			(value) => SetFillProgress(value),
			1f * PreviousPassedLevels / numLevels,
			1f * Singleton<OffersController>.Instance.DailyGoalPassedLevels / numLevels,
			0.3f).setOnComplete(() =>
			{
				if (unlockedPrize != null)
				{
					unlockedPrize.UnlockAnimation(() =>
					{
						if (completedCallback != null)
						{
							completedCallback(unlockedPrizePackId, unlockedPrizeIndex, completedCallbackParam);
						}
					});
				}
				else
				{
					if (completedCallback != null)
					{
						completedCallback(null, -1, completedCallbackParam);
					}
				}
			});
	}

	private string RandomBonusId(List<string> bonusPackIds)
	{
		// The int overload of Random.Range excludes the upper bound, so any index 0..Count-1 can
		// come up; the list must hold at least one id.
		return bonusPackIds[UnityEngine.Random.Range(0, bonusPackIds.Count)];
	}

	private void SetFillProgress(float value)
	{
		this.progressBar.fillAmount = value;
	}

	/// <summary>
	/// Jumps to where AnimateProgress would end, without animation. The fill goes to the current
	/// count, any shake stops and the scale is restored, and an unlocked chest shows as received.
	/// The outs carry its pack id and index, or null and -1.
	/// </summary>
	public void SetFinalState(out string prizeId, out int prizeIndex)
	{
		prizeId = null;
		prizeIndex = -1;

		SetFillProgress(1f * Singleton<OffersController>.Instance.DailyGoalPassedLevels / Singleton<ServerConfig>.Instance.Config.DailyGoal.LevelsToPrize.Last());

		if (shakeCoroutine != null)
		{
			StopCoroutine(shakeCoroutine);
		}
		shakeCoroutine = null;
		transform.localScale = new Vector2(initialPanelScale, initialPanelScale);

		if (unlockedPrize != null)
		{
			unlockedPrize.CancelAnimations();
			unlockedPrize.SetReceived();

			prizeId = unlockedPrizePackId;
			prizeIndex = unlockedPrizeIndex;
		}
	}
	
	private Coroutine shakeCoroutine;
	private float panelScale;
	
	/// <summary>
	/// Shrinks the scale by 0.05, then ScaleUp grows it back 0.005 per frame, which takes about ten
	/// frames.
	/// </summary>
	public void PanelShake()
	{
		panelScale = initialPanelScale - 0.05f;
		shakeCoroutine = StartCoroutine(ScaleUp());
	}

	private IEnumerator ScaleUp()
	{
		while (panelScale < initialPanelScale)
		{
			panelScale += 0.005f;
			transform.localScale = new Vector2(panelScale, panelScale);
			yield return new WaitForEndOfFrame();
		}
		shakeCoroutine = null;
	}

	/// <summary>
	/// Polls every 0.25s and ends once the delay has elapsed and the empty panel is shown.
	/// </summary>
	private IEnumerator NextGoalTimer()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.25f);
			if (!UpdateDailyGoalNextTimerText())
			{
				nextGoalCoroutine = null;
				yield break;
			}
		}
	}

	/// <summary>
	/// Returns true while still waiting, and false after switching to the empty panel.
	/// </summary>
	private bool UpdateDailyGoalNextTimerText()
	{
		var timeLeft = Singleton<ServerConfig>.Instance.Config.DailyGoal.DelayBetween - this.OffersController.SecondsSinceDailyGoalLastFinish;
		if (timeLeft > 0)
		{
			timeTillNext.text = TextExtensions.ArabicFix(StringExtensions.Localize("popup_WinPanel_DailyGoal_NextIn")) + TimeFormatter.GetFormattedTime(TimeSpan.FromSeconds(timeLeft));
			
			return true;
		}

		SetEmptyPanel();

		return false;
	}

	/// <summary>
	/// Shows a fresh goal: both counts are zero, grades and chests are recomputed from zero, and
	/// the full Duration shows as time left.
	/// </summary>
	private void SetEmptyPanel()
	{
		PreviousPassedLevels = 0;
		this.OffersController.DailyGoalPassedLevels = 0;
		
		contentHolder.SetActive(true);
		timeTillNext.gameObject.SetActive(false);

		SetGradesAndProgress();
		SetChests();

		this.timeLeftText.text = TimeFormatter.GetShortFormattedTime(Singleton<ServerConfig>.Instance.Config.DailyGoal.Duration);
	}
}
