/*
 * Shows the five-day daily reward strip and grants the day's reward. Show opens it only when
 * rewards are activated and the stored start day or month differs from today; SetRewards rebuilds
 * the five entries from the server bonus packs and picks the button state. The button steps
 * through CONFIRM (animate and grant), CONTINUE (close and run the callback) or RESET (restart at
 * day one), and _anim holds CONTINUE back while icons animate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewards window.
/// </summary>
public class RewardsWindow : PopupBase
{
	/// <summary>
	/// Transparent white, used to hide the pass and got marks.
	/// </summary>
	private Color NULL_COLOR = new Color (1f, 1f, 1f, 0f);
	private Color FULL_COLOR = new Color (1f, 1f, 1f, 1f);

	[SerializeField] private Text _textButton;
	[SerializeField] private Text _titleText;
	[SerializeField] private Text _infoText;

	[SerializeField] private GameObject _getSign;
	[SerializeField] private GameObject _getIcon;
	[SerializeField] private Transform _confirmButton;

	[SerializeField]
	private Sprite RewardIconEmpty;
	[SerializeField]
	private Sprite[] RewardIconsSprites;

	[SerializeField] 
	private Image[] RewardIcons;

	[SerializeField]
	private Image[] PassIcons;

	[SerializeField]
	private Image[] GetIcons;

	[SerializeField]
	private Text[] Texts;

	[SerializeField]
	private Text[] Amounts;

	/// <summary>
	/// Per-day reward type index and amount, rebuilt by SetRewards; the index picks both the sprite
	/// and the PlayerData counter in AddRewards.
	/// </summary>
	public List<int> itemBonusIcon = new List<int> ();
	public List<int> itemBonusAmount = new List<int> ();
	private float _delayClose = 1.5f;
	private Action callback;

	private bool _anim = false;
	/// <summary>
	/// One of CONFIRM, CONTINUE or RESET.
	/// </summary>
	private string _state;
	/// <summary>
	/// Index of today's slot, where the confirm and got animations play.
	/// </summary>
	private int _currentSign = 0;

	private int bonusIcon;
	private int bonusAmount;

	public void Show(Action onClose = null)
	{

		if (PlayerPrefs.GetInt("ActivatedRewards", 0) > 0) {
			if (RewardsController.Instance.StartDay != RewardsController.Instance.NowDay
				|| RewardsController.Instance.StartMonth != RewardsController.Instance.NowMonth) {

				Appear();
				SetRewards();
				WindowManager.Instance.SetCurrentWindow (WindowName.REWARDS_PANEL);
				callback = onClose;
			}
		}
	}

	/// <summary>
	/// Quitting closes the window as Continue does, running the callback.
	/// </summary>
	void OnApplicationQuit()
	{
		RewardsContinue ();
	}

	public void OnClickContinueButton() {

		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

		// Only one branch acts per click: CONFIRM switches _state to CONTINUE, which is checked
		// afterwards, and the `!_anim` guard stops CONTINUE while the icon animations run.
		if (_state == "CONTINUE" && !_anim) {
			RewardsContinue ();
		}

		if (_state == "CONFIRM") {
			ConfirmReward ();

			_state = "CONTINUE";
			_textButton.text = LanguageManager.Instance.GetTextValue("rewards_Continue");
		}

		if (_state == "RESET") {
			ResetReward ();
		}
	}

	/// <summary>
	/// Restarts at day one with no missed days; the coroutine redraws its first icon at once and
	/// the rest after SetRewards has refilled the lists.
	/// </summary>
	private void ResetReward () {

		StartCoroutine (RedrawIcons ());

		_currentSign = 0;
		_state = "CONFIRM";
		RewardsController.Instance.DayRewards = 1;
		RewardsController.Instance.DayNoRewards = 0;

		SetRewards ();
	}

	/// <summary>
	/// Pops the five icons in turn: each grows to 1.3× and eases back to 1 over 0.75 s, started
	/// 0.05 s apart.
	/// </summary>
	IEnumerator RedrawIcons(){

		int r;
		for (r = 0; r < 5; r += 1) {

			SetRewardBase (r);

			RewardIcons [r].rectTransform.localScale = RewardIcons[r].rectTransform.localScale * 1.3f;

			LeanTween.scale(RewardIcons[r].rectTransform, new Vector3 (1, 1, 1), 0.75f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {
				_anim = false;
			});

			_anim = true;

			yield return new WaitForSeconds (0.05f);
		}
	}

	/// <summary>
	/// Blanks today's amount, dims its icon to half alpha and flies a copy along a four-point path
	/// ending below the confirm button; after 0.75 s the reward is granted, today saved and the
	/// copy destroyed, while MoveGetIcon starts.
	/// </summary>
	private void ConfirmReward () {
		Amounts [_currentSign].text = string.Empty;
		
		// First icon
		var _setIcon = Instantiate(_getIcon);
		_setIcon.transform.SetParent(gameObject.transform);
		_setIcon.transform.position = RewardIcons [_currentSign].gameObject.transform.position;
		_setIcon.GetComponent<Image>().sprite = RewardIcons [_currentSign].sprite;
		_setIcon.transform.localScale = RewardIcons [_currentSign].gameObject.transform.localScale;

		Vector3 normalPosIcon  = RewardIcons[_currentSign].gameObject.transform.position;

		RewardIcons [_currentSign].color = new Color (1f, 1f, 1f, 0.5f);

		//Icon to disappear
		LeanTween.move (_setIcon, new Vector3[] { normalPosIcon, new Vector3(_confirmButton.position.x, _confirmButton.position.y - 5f, _confirmButton.position.z), new Vector3(normalPosIcon.x, normalPosIcon.y + 7f, normalPosIcon.z), new Vector3(_confirmButton.position.x, _confirmButton.position.y - 5f, _confirmButton.position.z) }, 0.75f)
			.setEase (LeanTweenType.easeInQuad).setOnComplete (() => {
				AddRewards ();
				RewardsController.Instance.SaveNowDay();
				Destroy(_setIcon);
			});

		
		LeanTween.delayedCall(0.75f, MoveGetIcon);
		_anim = true;
	}
	
	/// <summary>
	/// Shrinks a got mark from 5× to 1× on today's slot, clears _anim when it lands and moves it
	/// under background.
	/// </summary>
	private void MoveGetIcon() {
		var _setSign = Instantiate(_getSign);
		_setSign.transform.SetParent(gameObject.transform);
		Vector2 pos = GetIcons [_currentSign].gameObject.transform.position;
		_setSign.transform.position = pos;
		// Sign to appear
		float scale = 1f;
		_setSign.transform.localScale = new Vector2(5f, 5f);
		LeanTween.scale(_setSign, new Vector3(scale, scale, 1), 0.75f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() => {
			_anim = false;
			_setSign.transform.SetParent(background.transform);
		});
	}

	/// <summary>
	/// DayRewards is 1-based, hence the -1; double reward turns e.g. 50 coins into 100, matching
	/// the "x 2" from SetRewardBase.
	/// </summary>
	private void AddRewards () {

		int amount = itemBonusAmount[RewardsController.Instance.DayRewards - 1];
		if (PlayerData.Instance.CrystalDoubleRewardActive) {
			amount = amount * 2;
		}
		// Cases follow the bonusAmounts order in SetRewards: coins, spins, reverses, magnets,
		// hammers, shuffles, crystals, lives.
		switch (itemBonusIcon[RewardsController.Instance.DayRewards - 1]) {
			case 0:
				PlayerData.Instance.CoinsCount += amount;
				break;
			case 1:
				PlayerData.Instance.SpinsCount += amount;
				break;
			case 2:
				PlayerData.Instance.ReverseBonusCount += amount;
				break;
			case 3:
				PlayerData.Instance.MagnetBonusCount += amount;
				break;
			case 4:
                PlayerData.Instance.HammerBonusCount += amount;
				break;
			case 5:
				PlayerData.Instance.ShuffleBonusCount += amount;
				break;
			case 6:
				PlayerData.Instance.CrystalsCount += amount;
				break;
			case 7:
                LivesController.Instance.WinLives(amount);
                break;
		}

        AnalyticsController.Instance.RegisterDailyReward(RewardsController.Instance.DayRewards);
	}

	private void RewardsContinue () {
		WindowManager.Instance.SetCurrentWindow (WindowName.MAP_WINDOW);
		Disappear();
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Days before DayRewards - 1 get the empty sprite, no amount and a got mark; that day becomes
	/// _currentSign, unmarked with no missed days or given the pass mark otherwise. E.g. DayRewards
	/// 3, DayNoRewards 0: days 1 and 2 are marked, day 3 is current and the button reads Take.
	/// </summary>
	public void SetRewards () {

		_titleText.text = LanguageManager.Instance.GetTextValue("rewards_Title");
		_infoText.text = LanguageManager.Instance.GetTextValue("rewards_Infotext");

		int _day = RewardsController.Instance.DayRewards;
		int _noReward = RewardsController.Instance.DayNoRewards;

		// Each call lists the five days anew, one entry a day; a missing pack gives icon 0 with
		// amount 0.
		itemBonusIcon.Clear();
		itemBonusAmount.Clear();
		for (int r = 0; r < 5; r += 1) {
			bonusIcon = 0;
			bonusAmount = 0;
			
			var rewardData = Singleton<ServerConfig>.Instance.Config.GetBonusPack($"DailyReward_{r + 1}");

			if (rewardData != null) {
				//Find max reward value from the list
				List<int> bonusAmounts = new List<int> {
					rewardData.Coins, rewardData.Spins, rewardData.Reverses, rewardData.Magnets, 
					rewardData.Hammers, rewardData.Shuffles, rewardData.ContinueCrystals, 
					rewardData.Lives
				};

				// Strict > keeps the first of equal amounts, so 20 coins and 20 spins shows coins;
				// an all-zero pack stays at icon 0, amount 0.
				for (int m = 0; m < bonusAmounts.Count; m++) {
					if (bonusAmounts[m] > bonusAmount) {
						bonusAmount = bonusAmounts [m];
						bonusIcon = m;
					}
				}
			}
			itemBonusIcon.Add (bonusIcon);
			itemBonusAmount.Add (bonusAmount);

			SetRewardBase (r);

			if (r < _day) {
				if (r < (_day - 1)) {
					RewardIcons [r].sprite = RewardIconEmpty;
					Amounts [r].text = string.Empty;
				}
				GetIcons [r].color = FULL_COLOR;

				if (_noReward == 0 && r == (_day - 1)) {
					GetIcons [r].color = NULL_COLOR;
					_currentSign = r;
				}
			} 
			if (r == (_day - 1) && _noReward > 0) {
				PassIcons [r].color = FULL_COLOR;
				_currentSign = r;
				Amounts [r].text = string.Empty;
			}

		}

		// Any missed day turns the button into Reset.
		if (RewardsController.Instance.DayNoRewards > 0) {
			_textButton.text = LanguageManager.Instance.GetTextValue("rewards_Reset");
			_state = "RESET";
		} else {
			_textButton.text = LanguageManager.Instance.GetTextValue("rewards_Take");
			_state = "CONFIRM";
		}

	}

	/// <summary>
	/// Resets one slot to full icon and amount with both marks hidden; callers then adjust past and
	/// current days.
	/// </summary>
	private void SetRewardBase (int r) {

		RewardIcons [r].sprite = RewardIconsSprites [itemBonusIcon [r]];
		
		if (PlayerData.Instance.CrystalDoubleRewardActive) {
			Amounts [r].text = "+" + itemBonusAmount [r] + " x 2";
		} else {
			Amounts [r].text = "+" + itemBonusAmount [r];
		}
		
		Texts [r].text = LanguageManager.Instance.GetTextValue("rewards_Day") + (r + 1);
		
		RewardIcons [r].color = FULL_COLOR;
		PassIcons [r].color = NULL_COLOR;
		GetIcons [r].color = NULL_COLOR;
	}
}
