/*
 * Holds shared PlayerPrefs key names, a serializable pool description, and helpers that store a
 * DateTime as seven separate integer keys. SetDateTime writes the parts under one base key,
 * GetDateTime rebuilds them, HasDateTime tests for them and DeleteDateTime removes them. All four
 * must use the same suffix set to stay in step.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable, so pool entries can be filled in through the Unity inspector as named prefabs with
/// a size and a fixed-size flag.
/// </summary>
[System.Serializable]
public class PoolInfo
{
	public string poolName;
	public GameObject prefab;
	public int poolSize;
	public bool fixedSize;
}

/// <summary> 
///	Static class for work with PlayerPrefs 
///	This is helper for work with PlayerPrefs and debug environment
/// </summary>
public static class PlayerPrefsUtils
{
	/// <summary>
	/// Each key is a plain string constant, and PlayerPrefs looks values up by the exact string.
	/// Changing a key's text therefore leaves values already saved on devices unreachable.
	/// </summary>
	public const string UserIdKey						= "user_id";
	public const string DeviceIdKey						= "device_id";
	public const string SynchronizationPrefsKey 		= "sync";
	public const string SoundPrefsKey 					= "SoundEnableKey";
	public const string MusicPrefsKey 					= "MusicEnableKey";
	public const string ZoomPrefsKey 					= "ZoomEnableKey";
	public const string NotificationPrefsKey 			= "SendNotifications";
	public const string ServerConfig 					= "server_config";
	public const string SelectedEpisode					= "SelectedEpisode";
	public const string SelectedLevel					= "SelectedLevel";
	public const string GameState 						= "GameState";
	public const string LevelsCompleted					= "LevelsCompleted";
	public const string LevelFailedCount				= "LevelFailed_";
	public const string LivesCount						= "LivesCount";
	public const string CoinsCount						= "CoinsCount";
	public const string CoinsDelta						= "CoinsDelta";
	/// <summary>
	/// The bonus counts and deltas use short key strings; the string values, not the constant
	/// names, are what gets stored.
	/// </summary>
	public const string ReverseBonusCount 				= "RBC";
	public const string ReverseBonusDelta				= "RBD";
	public const string MagnetBonusCount				= "MBC";
	public const string MagnetBonusDelta				= "MBD";
	public const string HammerBonusCount 				= "HBC";
	public const string HammerBonusDelta				= "HBD";
	public const string ShuffleBonusCount 				= "SBC";
	public const string ShuffleBonusDelta				= "SBD";
	public const string CrystalsCount					= "CrystalsCount";
	public const string CrystalsDelta					= "CrystalsDelta";
	public const string CrystalsBonusTimeActivated		= "CrystalsBonusTimeStartTime";
	public const string CrystalsBonusTimeSeconds		= "CrystalsBonusTimeSeconds";
	public const string CrystalsDoubleRewardActivated	= "CrystalsDoubleBonusActivated";
	public const string IsDisabledAds					= "IDA"; 
	public const string LastWatchInterstitialTime		= "LastInterstitialLaunch";
	public const string OfferShownPopup					= "OfferShownPopup";
	public const string OfferLevelsCount				= "OfferLevelsCount";
	public const string OfferUtilized					= "OfferUtilized";
	public const string BestResult						= "BestResult_";
	public const string MapPieceState					= "MapPieceState_";
	public const string ChestState						= "ChestState_";
	public const string QuestState						= "QuestState_";
	public const string ThreeStarsChestGot				= "ThreeStarsChestGot";
	public const string ShopCoinsCount					= "ShopCoinsCount_";
	public const string ShopCoinsLastAdded				= "ShopCoinsLastAdded_";
	public const string TotemLastVideoTime				= "TLVT_";
	public const string TotemSpinsCount					= "TotemSpinsCount";
	public const string TotemSpinsDelta					= "TotemSpinsDelta";
	public const string TotemSpinsMade					= "TotemSpinsMade";
	public const string TotemQuestComplete				= "TotemQuestComplete";
	public const string GameFinished					= "GameFinished";
	public const string GameFinishedPlay				= "GameFinishedPlay";
	public const string TutorialType					= "TutorialType";
	public const string LosePanelShown					= "LosePanelShown";

	public const string RecommendShownKey				= "RecommendShownKey_";
	public const string RecommendClicked				= "RecommendClicked_";
	public const string PurchasesCount					= "PurchasesCount";

	public const string LivesWasRestored				= "LivesWasRestored";
	public const string LivesStartTime					= "LivesStartTime";
	public const string UnlimitedLivesStartTime			= "UnlimitedLivesStartTime";
	public const string UnlimitedLivesSeconds			= "UnlimitedLivesSeconds";
	public const string TimeUserLeftGame				= "TimeUserLeftGame";
	public const string ActivatedRewards				= "ActivatedRewards";

	public const string HasActiveGoal					= "HasActiveGoal";
	public const string ActiveGoalLevel					= "ActiveGoalLevel";

	public const string MapActivated					= "MapActivated";
	public const string StarterPackPurchased			= "StarterPackPurchased";
	public const string StarterPackShown				= "StarterPackShown";
	public const string StarterPackLastChance			= "StarterPackLastChance";

	public const string RegisteredForNotif				= "RegisteredForNotif";
	public const string BonusTimeCrystalShown			= "BonusTimeCrystalShown"; 
    
	/// <summary>
	/// Returns DateTime.MinValue when nothing is stored, so callers can compare against that value
	/// instead of handling a missing key.
	/// </summary>
	public static DateTime GetDateTime(string key)
	{
		if(!HasDateTime(key))
			return DateTime.MinValue;
		
		// Rebuilds the value from its seven parts. For base key LivesStartTime with stored hour
		// 14, minute 5, second 9 and msecond 250, the result's time is 14:05:09.250. No time zone
		// kind is stored, so the result has Unspecified kind.
		return new DateTime(
			PlayerPrefs.GetInt(key + "_year"),
			PlayerPrefs.GetInt(key + "_month"),
			PlayerPrefs.GetInt(key + "_day"),
			PlayerPrefs.GetInt(key + "_hour"),
			PlayerPrefs.GetInt(key + "_minute"),
			PlayerPrefs.GetInt(key + "_second"),
			PlayerPrefs.GetInt(key + "_msecond") );
	}
	
	/// <summary>
	/// Writes each component under the base key plus a suffix, from year down to millisecond.
	/// Anything finer than a millisecond is dropped.
	/// </summary>
	public static void SetDateTime(string key, DateTime datetime)
	{
		PlayerPrefs.SetInt(key + "_year", datetime.Year);
		PlayerPrefs.SetInt(key + "_month", datetime.Month);
		PlayerPrefs.SetInt(key + "_day", datetime.Day);
		PlayerPrefs.SetInt(key + "_hour", datetime.Hour);
		PlayerPrefs.SetInt(key + "_minute", datetime.Minute);
		PlayerPrefs.SetInt(key + "_second", datetime.Second);
		PlayerPrefs.SetInt(key + "_msecond", datetime.Millisecond);
	}
	
	/// <summary>
	/// Presence is judged by the _minute key alone, since SetDateTime writes all seven parts
	/// together and DeleteDateTime removes them together.
	/// </summary>
	public static bool HasDateTime(string key)
	{
		return PlayerPrefs.HasKey(key + "_minute");
	}
	
	/// <summary>
	/// Removes every part SetDateTime writes, so HasDateTime becomes false and GetDateTime returns
	/// DateTime.MinValue again.
	/// </summary>
	public static void DeleteDateTime(string key)
	{
		PlayerPrefs.DeleteKey(key + "_year");
		PlayerPrefs.DeleteKey(key + "_month");
		PlayerPrefs.DeleteKey(key + "_day");
		PlayerPrefs.DeleteKey(key + "_hour");
		PlayerPrefs.DeleteKey(key + "_minute");
		PlayerPrefs.DeleteKey(key + "_second");
		PlayerPrefs.DeleteKey(key + "_msecond");
	}
}
