/*
 * Shows map badges for the player's crystal perks: a continue-crystal count, live countdowns for
 * bonus time and double reward, and progress toward the three-stars offer. Init reads PlayerData,
 * OfferController and ServerConfig, turns on the matching badges and starts a coroutine that
 * updates each timed badge every frame. The started flags stop repeated Init calls from launching
 * a second coroutine for the same badge. Each coroutine clears its flag and hides its badge once
 * under a second remains. The Show...Popup methods open an info popup through MapWindow's message
 * popup, with localized text and, for timed perks, the time left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapCrystalsContainer : MonoBehaviour
{
	[SerializeField] private GameObject continueCrystals;
	[SerializeField] private Text continueCrystalsText;
	
	[SerializeField] private GameObject bonusTimeCrystal;
	[SerializeField] private Text bonusTimeCrystalText;
	
	[SerializeField] private GameObject doubleRewardCrystal;
	[SerializeField] private Text doubleRewardCrystalText;
	
	[SerializeField] private GameObject threeStarsOfferCrystal;
	[SerializeField] private Text threeStarsOfferCrystalText;
	
	private bool bonusTimeCoroutineStarted = false;
	private bool doubleRewardCoroutineStarted = false;
	
	private void Start()
	{
		Init();
	}
	
	public void Init()
	{
		// The count badge is only switched on here, never off, so with zero crystals it keeps
		// whatever active state it already had.
		if (PlayerData.Instance.CrystalsCount > 0) {
			continueCrystals.SetActive(true);
			continueCrystalsText.text = PlayerData.Instance.CrystalsCount.ToString();
		}
		
		// The flag guards against a second countdown coroutine when Init runs again while the
		// first one is still running.
		if (PlayerData.Instance.CrystalBonusTimeActive && !bonusTimeCoroutineStarted) {
			bonusTimeCrystal.SetActive(true);
			StartCoroutine(CountdownTimeBonus());
			bonusTimeCoroutineStarted = true;
		}
		
		// The three-stars offer wins over double reward: when both are active, only the
		// three-stars badge shows and no double-reward countdown starts. The text reads completed
		// over required, for example "2/5".
		if (OfferController.Instance.GetThreeStarsActive()) {
			threeStarsOfferCrystal.SetActive(true);
			threeStarsOfferCrystalText.text = OfferController.Instance.ThreeStarsCompletedLevelsCount() + "/" + ServerConfig.Instance.Config.ThreeStarsOffer.LevelsToComplete;
		}
		else if (PlayerData.Instance.CrystalDoubleRewardActive && !doubleRewardCoroutineStarted) {
			doubleRewardCrystal.SetActive(true);
			StartCoroutine(CountdownDoubleReward());
			doubleRewardCoroutineStarted = true;
		}
	}
	
	private IEnumerator CountdownTimeBonus()
	{
		while (true) {
			var timeLeft = PlayerData.Instance.CrystalBonusTimeTimer;
			// The check comes before the text update, so a value below one second is never written
			// to the label.
			if (timeLeft < 1) {
				bonusTimeCrystal.SetActive(false);
				bonusTimeCoroutineStarted = false;
				yield break;
			}
			
			bonusTimeCrystalText.text = TimeFormatter.GetFormattedTime(timeLeft);

			// Yielding WaitForEndOfFrame refreshes the label once per frame until the timer runs
			// out.
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator CountdownDoubleReward()
	{
		while (true) {
			System.TimeSpan timeLeft = PlayerData.Instance.CrystalDoubleRewardTimeLeft();
			
			// Here the text is written before the check, so the final sub-second value is set just
			// before the badge is hidden.
			doubleRewardCrystalText.text = TimeFormatter.GetFormattedTime(timeLeft);
			
			if (timeLeft.TotalSeconds < 1) {
				doubleRewardCrystal.SetActive(false);
				doubleRewardCoroutineStarted = false;
				yield break;
			}

			yield return new WaitForEndOfFrame();
		}
	}
	
	public void ShowContinueCrystalPopup()
	{
		MapWindow.Instance._messagePopup.PopupInfo(SmartLocalization.LanguageManager.Instance.GetTextValue("info_OfferContinueCrystal"),
			                                                 SmartLocalization.LanguageManager.Instance.GetTextValue("util_InfoTitle"));
	}
	
	public void ShowBonusTimePopup()
	{
		// The configured bonus crystal time is inserted into the localized message, and the
		// popup's timer starts from the current bonus timer in seconds.
		MapWindow.Instance._messagePopup.PopupInfoTimer(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("info_OfferBonusTime"), ServerConfig.Instance.Config.Common.BonusCrystallTime),
			                                                 SmartLocalization.LanguageManager.Instance.GetTextValue("util_InfoTitle"),
			                                                 timeLeft: System.TimeSpan.FromSeconds(PlayerData.Instance.CrystalBonusTimeTimer));
	}
	
	public void ShowThreeStarsOfferPopup()
	{
		System.DateTime threeStarsOfferShownPopup = PlayerPrefsUtils.GetDateTime("OfferShownPopup" + OfferType.GetThreeStars);
		System.TimeSpan threeStarsOfferTime = System.TimeSpan.FromSeconds(ServerConfig.Instance.Config.ThreeStarsOffer.OfferTime);
		// Remaining time is the offer duration minus the time elapsed since the stored popup date.
		// For example, an OfferTime of 86400 with the popup stored 3600 seconds ago gives 23
		// hours.
		System.TimeSpan threeStarsOfferTimeCheck = threeStarsOfferTime - (Bravinor.ConsoleUtils.Instance.ServerTime - threeStarsOfferShownPopup);
		
		MapWindow.Instance._messagePopup.PopupInfoTimer(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("info_OfferThreeStarsText"), ServerConfig.Instance.Config.ThreeStarsOffer.LevelsToComplete), 
			                                                 SmartLocalization.LanguageManager.Instance.GetTextValue("util_InfoTitle"), 
			                                                 timeLeft: threeStarsOfferTimeCheck);
	}
	
	public void ShowDoubleRewardPopup()
	{
		MapWindow.Instance._messagePopup.PopupInfoTimer(SmartLocalization.LanguageManager.Instance.GetTextValue("info_OfferDoubleBonus"),
			                                                 SmartLocalization.LanguageManager.Instance.GetTextValue("util_InfoTitle"),
			                                                 timeLeft: PlayerData.Instance.CrystalDoubleRewardTimeLeft());
	}
}
