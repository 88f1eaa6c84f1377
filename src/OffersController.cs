/*
 * Keeps the saved state of two purchase offers and a daily goal in PlayerPrefs, and decides when
 * each offer may be shown. Each offer has a shown date, a purchased flag and a last-chance state.
 * Its readiness checks combine these with level progress, map state, booster and coin counts, and
 * lives. The favorite-boosters offer is held back until the starter pack has been bought or its
 * last chance was shown. InitFavoriteBoosters must run before GetFavoriteBoostersBonusPack so the
 * chosen boosters and counts are already stored. Purchase handlers set the flag and then raise the
 * matching Action.
 */
using System;
using UnityEngine;

/// <summary>
/// Stored as its int value under the last-chance keys; Hidden is what reads back when no key
/// exists.
/// </summary>
public enum OfferLastChanceState {Hidden, Scheduled, Showed}

public class OffersController : Singleton<OffersController> {
	/// <summary>
	/// Returned by OfferTitle for the starter pack offer.
	/// </summary>
	public const string StarterPackBonusPack = "StarterPack";
	public Action OnStarterPackPurchased;
	/// <summary>
	/// Level that must be completed before the shop or levels screen can first show the starter
	/// pack.
	/// </summary>
	private string StarterPackLevelUnlock = "epi0_lev15";
	/// <summary>
	/// Map piece whose state must reach Current before the map can first show the starter pack.
	/// </summary>
	private string StarterPackMapUnlock = "Map4";
	
	public Action OnFavoriteBoostersPurchased;
	private string FavoriteBoostersLevelUnlock = "epi2_lev15";
	private string FavoriteBoostersMapUnlock = "Map15";

	/// <summary>
	/// Held only in memory, unlike the other flags; while true it blocks both automatic shop
	/// displays.
	/// </summary>
	public bool ActiveOfferShownInShop {get ; set; }

	/// <summary>
	/// True once any shown date has been stored; the date itself is written through
	/// StarterPackShownDate.
	/// </summary>
	public bool IsStarterPackShown 
	{
		get 
		{
			return PlayerPrefsUtils.HasDateTime("StarterPackShown");
		}
	}
	public DateTime StarterPackShownDate
	{
		get
		{
			return PlayerPrefsUtils.GetDateTime("StarterPackShown");
		}
		set
		{	
			PlayerPrefsUtils.SetDateTime("StarterPackShown", value);
		}
	}

	public bool IsStarterPackPurchased 
	{
		get 
		{
			// Any stored value other than 1 reads as not purchased.
			return PlayerPrefs.GetInt("StarterPackPurchased", 0) == 1;
		}
		private set 
		{
			PlayerPrefs.SetInt("StarterPackPurchased", value ? 1:0);
		}
	}

	public OfferLastChanceState StarterPackLastChanceState 
	{
		get 
		{
			return (OfferLastChanceState)PlayerPrefs.GetInt("StarterPackLastChance", (int)OfferLastChanceState.Hidden);
		}
		set 
		{
			PlayerPrefs.SetInt("StarterPackLastChance", (int)value);
		}
	}

	/// <summary>
	/// Saves the flag before raising the event, so handlers already see the pack as purchased.
	/// </summary>
	public void HandleStarterPackPurchased()
	{
		IsStarterPackPurchased = true;
		if (OnStarterPackPurchased != null)
			OnStarterPackPurchased();
	}

	public bool IsStarterPackReadyShowFirstTimeMap()
	{
		var m = new MapPieceDW(StarterPackMapUnlock);
		// States are compared by their order, so any state at or past Current passes.
		return !IsStarterPackShown && m != null && m.State >= MapPieceDW.States.Current;
	}

	/// <summary>
	/// Needs the unlock level completed, the offer not yet shown, and at least one shortage: a
	/// booster count at zero, 50 coins or fewer, or no lives. Example: the level is done, the offer
	/// is unshown, every booster is above zero and the player has 50 coins; this gives true because
	/// of the coin test alone.
	/// </summary>
	public bool IsStarterPackReadyShowFirstTimeShop()
	{			
		return
			LevelsStorage.Instance.IsLevelCompleted(StarterPackLevelUnlock) &&
			!IsStarterPackShown &&
			(
				PlayerData.Instance.MagnetBonusCount == 0 ||
				PlayerData.Instance.ShuffleBonusCount == 0 ||
				PlayerData.Instance.ReverseBonusCount == 0 ||
				PlayerData.Instance.HammerBonusCount == 0 ||
				PlayerData.Instance.CoinsCount <= 50 ||
				LivesController.Instance.LivesCount == 0
			);
	}

	/// <summary>
	/// Uses exactly the same conditions as the shop check.
	/// </summary>
	public bool IsStarterPackReadyShowFirstTimeLevels()
	{			
		return IsStarterPackReadyShowFirstTimeShop();
	}

	public bool IsStarterPackReadyShowLastChance()
	{
		// Only Scheduled counts; Hidden and Showed both return false.
		return StarterPackLastChanceState == OfferLastChanceState.Scheduled;
	}

	public bool IsStarterPackReadyShowShopAuto()
	{
		// Allows repeat shop displays after the first showing, but only while unpurchased, with no
		// last chance scheduled or shown, and while no other offer is marked as shown in the shop.
		return IsStarterPackShown && !IsStarterPackPurchased && StarterPackLastChanceState == OfferLastChanceState.Hidden && !ActiveOfferShownInShop;
	}			

	public bool IsFavoriteBoostersShown 
	{
		get 
		{
			return PlayerPrefsUtils.HasDateTime("FavoriteBoostersShown");
		}
	}
	public DateTime FavoriteBoostersShownDate
	{
		get
		{
			return PlayerPrefsUtils.GetDateTime("FavoriteBoostersShown");
		}
		set
		{	
			PlayerPrefsUtils.SetDateTime("FavoriteBoostersShown", value);
		}
	}

	public bool IsFavoriteBoostersPurchased 
	{
		get 
		{
			return PlayerPrefs.GetInt("FavoriteBoostersPurchased", 0) == 1;
		}
		private set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersPurchased", value ? 1:0);
		}
	}

	public OfferLastChanceState FavoriteBoostersLastChanceState 
	{
		get 
		{
			return (OfferLastChanceState)PlayerPrefs.GetInt("FavoriteBoostersLastChance", (int)OfferLastChanceState.Hidden);
		}
		set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersLastChance", (int)value);
		}
	}

	public void HandleFavoriteBoostersPurchased()
	{
		IsFavoriteBoostersPurchased = true;
		if (OnFavoriteBoostersPurchased != null)
			OnFavoriteBoostersPurchased();
	}

	/// <summary>
	/// Blocks the offer until the starter pack was bought or its last chance was shown, and always
	/// blocks players with two or more purchases.
	/// </summary>
	private bool IsFavoriteBoostersAvailableForUser()
	{
		if (!Instance.IsStarterPackPurchased && Instance.StarterPackLastChanceState != OfferLastChanceState.Showed)
			return false;
		if (PlayerProfile.Instance.PurchasesCount >= 2)
			return false;
		return true;
	}

	public bool IsFavoriteBoostersReadyShowFirstTimeMap()
	{
		var m = new MapPieceDW(FavoriteBoostersMapUnlock);
		return !IsFavoriteBoostersShown && IsFavoriteBoostersAvailableForUser() && m != null && m.State >= MapPieceDW.States.Current;
	}

	public bool IsFavoriteBoostersReadyShowFirstTimeShop()
	{			
		return
			LevelsStorage.Instance.IsLevelCompleted(FavoriteBoostersLevelUnlock) &&
			!IsFavoriteBoostersShown &&
			IsFavoriteBoostersAvailableForUser();
	}

	public bool IsFavoriteBoostersReadyShowFirstTimeLevels()
	{			
		return IsFavoriteBoostersReadyShowFirstTimeShop();
	}

	public bool IsFavoriteBoostersReadyShowLastChance()
	{
		return FavoriteBoostersLastChanceState == OfferLastChanceState.Scheduled;
	}

	public bool IsFavoriteBoostersReadyShowShopAuto()
	{
		return IsFavoriteBoostersShown && !IsFavoriteBoostersPurchased && FavoriteBoostersLastChanceState == OfferLastChanceState.Hidden && !ActiveOfferShownInShop;
	}			



	/// <summary>
	/// The left-booster key existing marks the selection as done, even when its stored value is
	/// None.
	/// </summary>
	public bool IsFavoriteBoostersInited
	{
		get
		{
			return PlayerPrefs.HasKey("FavoriteBoostersLeftBooster");
		}
	}
	private BoosterType FavoriteBoostersLeftBooster
	{
		get 
		{
			return (BoosterType)PlayerPrefs.GetInt("FavoriteBoostersLeftBooster", (int)BoosterType.None);
		}
		set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersLeftBooster", (int)value);
		}
	}
	private BoosterType FavoriteBoostersRightBooster
	{
		get 
		{
			return (BoosterType)PlayerPrefs.GetInt("FavoriteBoostersRightBooster", (int)BoosterType.None);
		}
		set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersRightBooster", (int)value);
		}
	}
	private int FavoriteBoostersLeftBoosterCount
	{
		get 
		{
			return PlayerPrefs.GetInt("FavoriteBoostersLeftBoosterCount", 0);
		}
		set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersLeftBoosterCount", value);
		}
	}
	private int FavoriteBoostersRightBoosterCount
	{
		get 
		{
			return PlayerPrefs.GetInt("FavoriteBoostersRightBoosterCount", 0);
		}
		set 
		{
			PlayerPrefs.SetInt("FavoriteBoostersRightBoosterCount", value);
		}
	}

	/// <summary>
	/// Picks the two boosters with the highest use totals among BoosterType values 0 to 3, with
	/// left being the top one. It stores them together with counts taken from the server config.
	/// </summary>
	public void InitFavoriteBoosters()
	{

		var LeftBooster = BoosterType.None;
		var RightBooster = BoosterType.None;
		// Starts at -1 so any non-negative total takes a slot.
		var l = -1;
		var r = -1;

		// Keeps a running top two. A value at or above the leader pushes the old leader into the
		// right slot, so later boosters win ties. Example: totals 5, 2, 5, 1 for i = 0..3 end with
		// left 2 (5) and right 0 (5).
		for (var i = 0; i <= 3; i++)
		{
			var b = (BoosterType)i;
			var u = PlayerProfile.Instance.GetBoosterUsedTotal(b);
			if (u >= l)
			{
				r = l;
				RightBooster = LeftBooster;
				l = u;
				LeftBooster = b;
			}
			else if (u >= r)
			{
				r = u;
				RightBooster = b;
			}
		}

		FavoriteBoostersLeftBooster = LeftBooster;
		FavoriteBoostersRightBooster = RightBooster;

		var s = ServerConfig.Instance.Config.FavoriteBoosters;

		// A booster type not listed here leaves the previously stored count unchanged.
		switch (LeftBooster) 
		{
		case BoosterType.Reverse:
			FavoriteBoostersLeftBoosterCount = s.ReversesCount;
			break;
		case BoosterType.Hammer:
			FavoriteBoostersLeftBoosterCount = s.HammersCount;
			break;
		case BoosterType.Magnet:
			FavoriteBoostersLeftBoosterCount = s.MagnetsCount;
			break;
		case BoosterType.Shuffle:
			FavoriteBoostersLeftBoosterCount = s.ShufflesCount;
			break;
		}

		switch (RightBooster) 
		{
		case BoosterType.Reverse:
			FavoriteBoostersRightBoosterCount = s.ReversesCount;
			break;
		case BoosterType.Hammer:
			FavoriteBoostersRightBoosterCount = s.HammersCount;
			break;
		case BoosterType.Magnet:
			FavoriteBoostersRightBoosterCount = s.MagnetsCount;
			break;
		case BoosterType.Shuffle:
			FavoriteBoostersRightBoosterCount = s.ShufflesCount;
			break;
		}
	}

	/// <summary>
	/// Builds a new pack from the stored selection, so it reflects the last InitFavoriteBoosters
	/// call; the unlimited-lives duration is read from the server config each time instead of being
	/// stored.
	/// </summary>
	public ServerConfig.BonusPackDO GetFavoriteBoostersBonusPack()
	{
		var r = new ServerConfig.BonusPackDO();
		r.SetBoosterCount(FavoriteBoostersLeftBooster, FavoriteBoostersLeftBoosterCount);
		r.SetBoosterCount(FavoriteBoostersRightBooster, FavoriteBoostersRightBoosterCount);
		r.UnlimitedLives = ServerConfig.Instance.Config.FavoriteBoosters.UnlimitedLivesDuration;
		return r;
	}


	/// <summary>
	/// Started and finished are tracked separately by whether the key exists; the Remove methods
	/// delete those keys.
	/// </summary>
	public bool IsDailyGoalStarted
	{
		get 
		{
			return PlayerPrefsUtils.HasDateTime("DailyGoalStartedTime");
		}
	}
	public bool IsDailyGoalFinished
	{
		get 
		{
			return PlayerPrefsUtils.HasDateTime("DailyGoalFinishedTime");
		}
	}
	public DateTime DailyGoalStartedTime
	{
		get 
		{
			return PlayerPrefsUtils.GetDateTime("DailyGoalStartedTime");
		}
		set 
		{
			PlayerPrefsUtils.SetDateTime("DailyGoalStartedTime", value);
		}
	}
	public DateTime DailyGoalFinishedTime
	{
		get 
		{
			return PlayerPrefsUtils.GetDateTime("DailyGoalFinishedTime");
		}
		set 
		{
			PlayerPrefsUtils.SetDateTime("DailyGoalFinishedTime", value);
		}
	}
	/// <summary>
	/// Server time minus the stored start, truncated to whole seconds; for example, 90.7 s elapsed
	/// gives 90.
	/// </summary>
	public int SecondsSinceDailyGoalLastStart {
		get 
		{
			return (int)(BraviNor.ConsoleUtils.Instance.ServerTime - DailyGoalStartedTime).TotalSeconds;
		}
	}
	public int SecondsSinceDailyGoalLastFinish {
		get 
		{
			return (int)(BraviNor.ConsoleUtils.Instance.ServerTime - DailyGoalFinishedTime).TotalSeconds;
		}
	}
	public int DailyGoalPassedLevels
	{
		get 
		{
			return PlayerPrefs.GetInt("DailyGoalFinishedLevs", 0);
		}
		set 
		{
			PlayerPrefs.SetInt("DailyGoalFinishedLevs", value);
		}
	}
	public void RemoveDailyGoalStartedTime()
	{
		PlayerPrefsUtils.DeleteDateTime("DailyGoalStartedTime");
	}
	public void RemoveDailyGoalFinishedTime()
	{
		PlayerPrefsUtils.DeleteDateTime("DailyGoalFinishedTime");
	}

	/// <summary>
	/// Returns null for any offer other than the two listed.
	/// </summary>
	public static string OfferTitle(Offer offer)
	{	
		switch (offer) 
		{
			case Offer.StarterPack: return StarterPackBonusPack;
			case Offer.FavoriteBoosters: return "FavoriteBoosters";
			default: return null;
		}
	}
}
