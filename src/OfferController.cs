/*
 * Decides when the shop offer and the get-three-stars offer are available, active, shown or used
 * up, keeping that state in PlayerPrefs under keys made of a prefix plus the OfferType name. An
 * offer counts as active from the server time its popup was first shown until the configured
 * OfferTime in seconds has passed, unless it was utilized; the developer flags force activity and
 * are cleared on utilization. Times compare against ConsoleUtils server time and thresholds come
 * from ServerConfig.
 */
using System.Collections.Generic;
using Bravinor;
using UnityEngine;

public class OfferController : MonoBehaviour
{
	public static OfferController Instance;

	public List<int> crystalBonusTimeLevelNum;

	public bool developerShopOfferActive;
	public bool developerGetThreeStarsActive;

	private Dictionary<int, int> threeStarEpiLev = new Dictionary<int, int>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Available once the offer is enabled and either DelayBeforeStart seconds have passed since
	/// first launch or enough levels are done; e.g. with a delay of 86400 and 10 levels, a player
	/// who finishes 10 levels on the first day qualifies.
	/// </summary>
	public bool ShopOfferAvailable()
	{
		var firstLaunchDate = PlayerPrefsUtils.GetDateTime(ConsoleUtils.Instance.firstLaunchDatePrefsKey);
		var secFromFirstLaunch = (ConsoleUtils.Instance.ServerTime - firstLaunchDate).TotalSeconds;
		var shopOfferSettings = ServerConfig.Instance.Config.ShopOffer;

		return shopOfferSettings.Enabled && (secFromFirstLaunch >= shopOfferSettings.DelayBeforeStart ||
			LevelsStorage.Instance.CompletedLevelCount(0) >= shopOfferSettings.LevelsBeforeStart);
	}

	public bool ShopOfferActive()
	{
		if (developerShopOfferActive)
		{
				return true;
		}

    // Read before the shown check, but the result matters only when ShopOfferShown is true, since
    // the && requires it.
    var shownDate = PlayerPrefsUtils.GetDateTime("OfferShownPopup" + OfferType.ShopOffer);
		var secFromShown = (ConsoleUtils.Instance.ServerTime - shownDate).TotalSeconds;
		// Presence of the key is what counts; the stored value is never read.
		var utilized = PlayerPrefs.HasKey("OfferUtilized" + OfferType.ShopOffer);
		return ShopOfferShown() &&
			secFromShown <= ServerConfig.Instance.Config.ShopOffer.OfferTime &&
			!utilized;
	}

	public bool ShopOfferShown()
	{
		return PlayerPrefsUtils.HasDateTime("OfferShownPopup" + OfferType.ShopOffer);
	}

	public void SetShownShopOffer()
	{
		PlayerPrefsUtils.SetDateTime("OfferShownPopup" + OfferType.ShopOffer, ConsoleUtils.Instance.ServerTime);
	}

	public void UtilizeShopOffer()
	{
		PlayerPrefs.SetInt("OfferUtilized" + OfferType.ShopOffer, 1);
		developerShopOfferActive = false;
	}

	/// <summary>
	/// True only when the stored level for the episode equals level.
	/// </summary>
	public bool GetThreeStarsAvailable(int episode, int level)
	{
		var maxLevel = -1;
		return threeStarEpiLev.TryGetValue(episode, out maxLevel) && maxLevel == level;
	}

	public bool GetThreeStarsActive()
	{
		if (developerGetThreeStarsActive)
		{
				return true;
		}

		// Utilization is checked first, so a used offer stays inactive even inside its time
		// window.
		var utilized = PlayerPrefs.HasKey("OfferUtilized" + OfferType.GetThreeStars);
		if (utilized)
		{
				return false;
		}

		var shownDate = PlayerPrefsUtils.GetDateTime("OfferShownPopup" + OfferType.GetThreeStars);
		var secFromShown = (ConsoleUtils.Instance.ServerTime - shownDate).TotalSeconds;
		return GetThreeStarsShown() && secFromShown <= ServerConfig.Instance.Config.ThreeStarsOffer.OfferTime;
	}

	public bool GetThreeStarsShown()
	{
		return PlayerPrefsUtils.HasDateTime("OfferShownPopup" + OfferType.GetThreeStars);
	}

	public void SetShownGetThreeStars()
	{
		PlayerPrefsUtils.SetDateTime("OfferShownPopup" + OfferType.GetThreeStars, ConsoleUtils.Instance.ServerTime);
	}

	public void AddGetThreeStarsLevel(int episode)
	{
		// Only episodes 6 through 11 count toward the offer; each call adds one, so calling twice
		// for the same level counts it twice.
		if (episode < 6 || episode > 11)
				return;

    int levelCount = PlayerPrefs.GetInt("OfferLevelsCount" + OfferType.GetThreeStars, 0);
    PlayerPrefs.SetInt("OfferLevelsCount" + OfferType.GetThreeStars, levelCount + 1);
  }

	/// <summary>
	/// Complete once utilized or once the counter reaches LevelsToComplete.
	/// </summary>
	public bool GetThreeStarsCompleted()
	{
    return PlayerPrefs.HasKey("OfferUtilized" + OfferType.GetThreeStars) ||
			ThreeStarsCompletedLevelsCount() >= ServerConfig.Instance.Config.ThreeStarsOffer.LevelsToComplete;
	}

	public void UtilizeGetThreeStars()
	{
		PlayerPrefs.SetInt("OfferUtilized" + OfferType.GetThreeStars, 1);
		developerGetThreeStarsActive = false;
	}

	public int ThreeStarsCompletedLevelsCount()
	{
		return PlayerPrefs.GetInt("OfferLevelsCount" + OfferType.GetThreeStars, 0);
	}
}
