/*
 * Keeps the player's game progress in step with a remote server. Each sync first checks that sync
 * is on and the player is logged in through the state manager set in Start. It then downloads the
 * server's copy, merges it into local PlayerPrefs and PlayerData, and uploads the merged result.
 * Requests are JSON bodies encrypted with Blowfish under a key taken from the user id, and
 * responses are decrypted the same way. Coins, spins, crystals and the four boosters sync as local
 * deltas added to the server count, and sentDeltas keeps those deltas so a failed upload can put
 * them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BlowFishCS;
using Bravinor;
using BraviNor;
using static BraviNor.PlatformUtils;
using JsonFx.Json;
using UnityEngine;

public class SyncController : Singleton<SyncController>
{
	/// <summary>
	/// Progress payload used in both directions. In a download, a count equal to ValuesIgnoreValue
	/// is left out of the merge, and a time field of zero or less leaves the local value unchanged.
	/// </summary>
	private class SyncProgressDO
	{
		/// <summary>
		/// Maps a level id to its best result. After SaveFullData it holds only levels that are
		/// completed locally but absent from the server copy.
		/// </summary>
		public Dictionary<string, int> completedLevels;

		public bool removedAds;

		public List<int> tutorialState;

		public int selectedEpisode;

		public int coins;

		public int spins;

		public int reverse;

		public int magnet;

		public int hammer;

		public int shuffle;

		public int crystals;

		/// <summary>
		/// Stored as DateTime ticks, like the other long time fields; SaveFullData rebuilds a
		/// DateTime from these ticks.
		/// </summary>
		public long crystalBonusTime;

		public int crystalBonusDuration;

		/// <summary>
		/// Entry i holds the state of the map piece stored under the key suffix i + 1.
		/// </summary>
		public List<int> mapPiecesState;

		public int mapActivated;

		public long firstLaunchTime;

		public int purchasesCount;

		public string serverUserId;

		public long unlimLivesStart;

		public int unlimLivesDuration;

		public int starterPackPurchased;

		public long starterPackShown;

		/// <summary>
		/// Ids of chests whose stored state is Received or higher; questState follows the same rule
		/// for quests.
		/// </summary>
		public List<string> chestState;

		public List<string> questState;

		public List<int> threeStarsChestState;
	}

	/// <summary>
	/// Filled only by the SyncDO constructor, with the platform id, locale, app version, build
	/// type, user id and device id in that order of fields.
	/// </summary>
	private class SyncInfoDO
	{
		public string p;

		public string l;

		public string v;

		public string b;

		public string u;

		public string d;
	}

	/// <summary>
	/// Envelope for both requests and responses. A response with resultCode other than 0 or with no
	/// syncProgressDO is treated as a failed download.
	/// </summary>
	private class SyncDO
	{
		public string token;

		public string method;

		public SyncProgressDO syncProgressDO;

		public SyncInfoDO syncInfoDO;

		public int resultCode;

		/// <summary>
		/// Every new envelope captures the device and user details at construction time, so each
		/// request carries current values.
		/// </summary>
		public SyncDO()
		{
			syncInfoDO = new SyncInfoDO();
			syncInfoDO.p = BuildConfigurator.Instance.Common.PlatformId;
			syncInfoDO.l = PlatformUtils.Common.GetDeviceLocale();
			syncInfoDO.v = PlatformUtils.Common.GetAppVersionString();
			syncInfoDO.b = BuildConfigurator.Instance.CurrentBuildType.ToString();
			syncInfoDO.u = PlayerData.Instance.UserId;
			syncInfoDO.d = PlayerData.Instance.DeviceId;
		}

		/// <summary>
		/// Rebuilds the flag fields from local prefs just before upload. It leaves completedLevels,
		/// map pieces and the counts as the merge set them, and it returns this.
		/// </summary>
		public SyncDO FillFlags()
		{
			if (syncProgressDO == null)
			{
				syncProgressDO = new SyncProgressDO();
			}
			syncProgressDO.removedAds = PlayerData.Instance.IsDisabledAds;
			syncProgressDO.tutorialState = new List<int>();
			// Walks every TutorialType and sends the numeric value of each one whose pref equals
			// 1.
			Array values = Enum.GetValues(typeof(TutorialType));
			foreach (TutorialType tutorialType in values)
			{
				if (PlayerPrefs.GetInt("TutorialType" + tutorialType, 0) == 1)
				{
					syncProgressDO.tutorialState.Add((int)tutorialType);
				}
			}
			syncProgressDO.selectedEpisode = PlayerPrefs.GetInt("SelectedEpisode", -1);
			// Times go out as ticks so that SaveFullData can turn them back into DateTime values.
			syncProgressDO.firstLaunchTime = PlayerPrefsUtils.GetDateTime(Singleton<ConsoleUtils>.Instance.firstLaunchDatePrefsKey).Ticks;
			syncProgressDO.crystalBonusTime = PlayerPrefsUtils.GetDateTime("CrystalsBonusTimeStartTime").Ticks;
			syncProgressDO.crystalBonusDuration = PlayerPrefs.GetInt("CrystalsBonusTimeSeconds");
			syncProgressDO.mapActivated = PlayerPrefs.GetInt("MapActivated", 0);
			syncProgressDO.purchasesCount = PlayerPrefs.GetInt("PurchasesCount");
			syncProgressDO.unlimLivesStart = PlayerPrefsUtils.GetDateTime("UnlimitedLivesStartTime").Ticks;
			syncProgressDO.unlimLivesDuration = PlayerPrefs.GetInt("UnlimitedLivesSeconds");
			syncProgressDO.starterPackPurchased = PlayerPrefs.GetInt("StarterPackPurchased");
			syncProgressDO.starterPackShown = PlayerPrefsUtils.GetDateTime("StarterPackShown").Ticks;
			syncProgressDO.threeStarsChestState = new List<int>();
			foreach (int episodeId in LevelsStorage.Instance.StorageEpisodeId)
			{
				if (PlayerPrefs.GetInt("ThreeStarsChestGot" + episodeId, 0) == 1)
				{
					syncProgressDO.threeStarsChestState.Add(episodeId);
				}
			}
			syncProgressDO.chestState = new List<string>();
			foreach (int chestEpisodeId in LevelsStorage.Instance.StorageEpisodeId)
			{
				foreach (Chest chest in LevelsStorage.Instance.GetChestsForEpisode(chestEpisodeId))
				{
					// A chest counts when its stored state is Received or any later state value.
					if (PlayerPrefs.GetInt("ChestState_" + chest.Id, 0) >= (int)AddContentState.Received)
					{
						syncProgressDO.chestState.Add(chest.Id);
					}
				}
			}
			syncProgressDO.questState = new List<string>();
			foreach (int questEpisodeId in LevelsStorage.Instance.StorageEpisodeId)
			{
				foreach (Quest quest in LevelsStorage.Instance.GetQuestsForEpisode(questEpisodeId))
				{
					if (PlayerPrefs.GetInt("QuestState_" + quest.Id, 0) >= (int)AddContentState.Received)
					{
						syncProgressDO.questState.Add(quest.Id);
					}
				}
			}
			return this;
		}

		/// <summary>
		/// Returns a new dictionary with the same keys, each value UTF-8 encoded and then Base64
		/// encoded; DicFromBase64 reverses this.
		/// </summary>
		public static Dictionary<string, string> DicToBase64(Dictionary<string, string> dic)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (string key in dic.Keys)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(dic[key]);
				dictionary[key] = Convert.ToBase64String(bytes);
			}
			return dictionary;
		}

		public static Dictionary<string, string> DicFromBase64(Dictionary<string, string> dic)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (string key in dic.Keys)
			{
				byte[] bytes = Convert.FromBase64String(dic[key]);
				dictionary[key] = Encoding.UTF8.GetString(bytes);
			}
			return dictionary;
		}
	}

	private const string ProgressUrl = "https://progress-sync.example/services/progress/reg_progress.php?app={0}&syncid={1}&synctype={2}";

	/// <summary>
	/// Server count value that means no count is sent; the Save*Data methods then keep the local
	/// count and only upload it.
	/// </summary>
	private const int ValuesIgnoreValue = -888;

	private const string MethodUpload = "upload";

	private const string MethodDownloadFull = "download_full";

	private const string MethodDownloadHints = "download_hints";

	/// <summary>
	/// Minimum absolute deltas that make SendHints sync: 1 for coins, spins and crystals, and 2 for
	/// the four boosters.
	/// </summary>
	private const int SyncDelta1 = 1;

	private const int SyncDelta2 = 2;

	/// <summary>
	/// Assigned in Start. Login checks, tokens and the user id used for the URL and the cipher key
	/// all come from it.
	/// </summary>
	private ISyncStateManager activeStateManager;

	/// <summary>
	/// When set, the next focus gain skips its full sync; OnApplicationFocus then clears the flag.
	/// </summary>
	public bool BlockNextFullUpdate { get; set; }

	/// <summary>
	/// Set by the Send* methods before their download. It is cleared when that download fails or
	/// when an upload finishes, and SyncFullProgress will not merge while it is set.
	/// </summary>
	private bool IsUpdating { get; set; }

	/// <summary>
	/// Deltas folded into the current merge, keyed by their PlayerPrefs key; SaveCommonData clears
	/// it before each merge.
	/// </summary>
	private Dictionary<string, int> sentDeltas = new Dictionary<string, int>();

	public bool IsSyncEnabled
	{
		get
		{
			// Sync counts as on only when the build allows it and the stored "sync" pref is above
			// zero.
			return !BuildConfigurator.Instance.Common.SynchronizationDisabled && PlayerPrefs.GetInt("sync", 0) > 0;
		}
		set
		{
			if (!value)
			{
				SwitchSync(false);
			}
			else if (activeStateManager.IsLoggedInForSync())
			{
				SwitchSync(true);
			}
			else
			{
				// Not logged in: asks the player to log in. Confirming starts the login, and the
				// other callback only raises OnSyncStateChanged so listeners can show the switch
				// as still off.
				Singleton<MainMenu>.Instance._messagePopup.Popup(SmartLocalization.LanguageManager.Instance.GetTextValue("settings_sync_login"), SmartLocalization.LanguageManager.Instance.GetTextValue("settings_sync_title"), delegate
				{
					activeStateManager.LoginForSync(delegate(bool result)
					{
						if (result)
						{
							SwitchSync(true);
						}
						else
						{
							// A failed login leaves sync off and reports that state again once the
							// info popup closes.
							Singleton<MainMenu>.Instance._messagePopup.PopupInfo(SmartLocalization.LanguageManager.Instance.GetTextValue("settings_sync_error"), SmartLocalization.LanguageManager.Instance.GetTextValue("settings_sync_title"), CallOnSyncStateChanged);
						}
					});
				}, CallOnSyncStateChanged);
			}
		}
	}

	public event Action OnSyncStateChanged;

	private void Start()
	{
		activeStateManager = FacebookStateManager.Instance;
	}

	/// <summary>
	/// Raises OnSyncStateChanged only when it has subscribers.
	/// </summary>
	private void CallOnSyncStateChanged()
	{
		if (this.OnSyncStateChanged != null)
		{
			this.OnSyncStateChanged();
		}
	}

	private void SwitchSync(bool enable)
	{
		// The pref is written before listeners are notified, so a listener that reads
		// IsSyncEnabled sees the new value.
		PlayerPrefs.SetInt("sync", enable ? 1 : 0);
		CallOnSyncStateChanged();
		if (enable)
		{
			SyncFullProgress();
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			// Each time the app regains focus a full sync runs, unless a caller blocked exactly
			// this one.
			if (!Singleton<SyncController>.Instance.BlockNextFullUpdate)
			{
				Singleton<SyncController>.Instance.SyncFullProgress();
			}
			Singleton<SyncController>.Instance.BlockNextFullUpdate = false;
		}
	}

	public void SyncFullProgress()
	{
		// Runs in three steps: check login, download the full copy, then merge and upload.
		// IsUpdating is checked before the download and again after it, because a partial sync may
		// start while the request is in flight.
		StartCoroutine(CheckLogin(delegate(bool result)
		{
			if (result && !IsUpdating)
			{
				StartCoroutine(DownloadProgress(MethodDownloadFull, delegate(bool result1, SyncDO syncDO)
				{
					if (result1 && !IsUpdating)
					{
						// SaveFullData writes server values into local storage and returns the
						// same envelope, now holding the values to upload.
						syncDO = SaveFullData(syncDO);
						UpdateViews();
						// The upload runs after the views refresh, and it uses the merged envelope
						// rather than a new one.
						StartCoroutine(UploadProgress(syncDO));
					}
				}));
			}
		}));
	}

	/// <summary>
	/// Refreshes only the map or level window, and only if one of them is on screen.
	/// </summary>
	private void UpdateViews()
	{
		if (WindowManager.Instance.GetCurrentWindow() == WindowName.MAP_WINDOW)
		{
			MapWindow.Instance.RefreshMap();
		}
		else if (WindowManager.Instance.GetCurrentWindow() == WindowName.LEVEL_WINDOW)
		{
			LevelsWindow.Instance.RefreshLevels();
		}
	}

	public void SendLevelCompleted(string levelId)
	{
		StartCoroutine(CheckLogin(delegate(bool result)
		{
			if (result)
			{
				IsUpdating = true;
				StartCoroutine(DownloadProgress(MethodDownloadHints, delegate(bool result1, SyncDO syncDO)
				{
					if (!result1)
					{
						IsUpdating = false;
					}
					else
					{
						// Reads the local best result for the level, defaulting to 0, and puts it
						// in the downloaded payload so the upload carries this level's result.
						int bestResult = PlayerPrefs.GetInt("BestResult_" + levelId);
						if (syncDO.syncProgressDO.completedLevels == null)
						{
							syncDO.syncProgressDO.completedLevels = new Dictionary<string, int>();
						}
						syncDO.syncProgressDO.completedLevels[levelId] = bestResult;
						SaveCommonData(syncDO);
						StartCoroutine(UploadProgress(syncDO));
					}
				}));
			}
		}));
	}

	public void SendIAP()
	{
		StartCoroutine(CheckLogin(delegate(bool result)
		{
			if (result)
			{
				IsUpdating = true;
				StartCoroutine(DownloadProgress(MethodDownloadHints, delegate(bool result1, SyncDO syncDO)
				{
					if (!result1)
					{
						IsUpdating = false;
					}
					else
					{
						SaveCommonData(syncDO);
						StartCoroutine(UploadProgress(syncDO));
					}
				}));
			}
		}));
	}

	public void SendHints()
	{
		// Uploads only when some delta is large enough. For example, a magnet delta of -1 alone
		// does not sync, -2 does, and a coin delta of 1 does.
		if (Math.Abs(PlayerPrefs.GetInt("MBD", 0)) >= SyncDelta2 || Math.Abs(PlayerPrefs.GetInt("RBD", 0)) >= SyncDelta2 || Math.Abs(PlayerPrefs.GetInt("HBD", 0)) >= SyncDelta2 || Math.Abs(PlayerPrefs.GetInt("SBD", 0)) >= SyncDelta2 || Math.Abs(PlayerPrefs.GetInt("CoinsDelta", 0)) >= SyncDelta1 || Math.Abs(PlayerPrefs.GetInt("TotemSpinsDelta", 0)) >= SyncDelta1 || Math.Abs(PlayerPrefs.GetInt("CrystalsDelta", 0)) >= SyncDelta1)
		{
			StartCoroutine(CheckLogin(delegate(bool result)
			{
				if (result)
				{
					IsUpdating = true;
					StartCoroutine(DownloadProgress(MethodDownloadHints, delegate(bool result1, SyncDO syncDO)
					{
						if (!result1)
						{
							IsUpdating = false;
						}
						else
						{
							SaveCommonData(syncDO);
							StartCoroutine(UploadProgress(syncDO));
						}
					}));
				}
			}));
		}
	}

	private void SaveCommonData(SyncDO syncDO)
	{
		// Clearing first means sentDeltas holds exactly the deltas this merge takes in, which
		// UploadProgress copies as its snapshot.
		sentDeltas.Clear();
		SaveMagnetData(syncDO);
		SaveReverseData(syncDO);
		SaveHammerData(syncDO);
		SaveShuffleData(syncDO);
		SaveCoinsData(syncDO);
		SaveSpinsData(syncDO);
		SaveCrystalsData(syncDO);
	}

	private IEnumerator CheckLogin(Action<bool> resultCallback)
	{
		Debug.Log("GEMS, Check login");
		if (!IsSyncEnabled)
		{
			if (resultCallback != null)
			{
				resultCallback(false);
			}
			yield break;
		}
		// Waits at most nine one-second steps for the state manager to initialize, then moves on
		// even if it is still not ready.
		int counter = 0;
		while (!activeStateManager.IsInitialized())
		{
			counter++;
			if (counter >= 10)
			{
				break;
			}
			yield return new WaitForSeconds(1f);
		}
		// A lost login turns sync off altogether, which also saves the pref and notifies
		// listeners.
		if (!activeStateManager.IsLoggedInForSync())
		{
			SwitchSync(false);
			if (resultCallback != null)
			{
				resultCallback(false);
			}
		}
		else
		{
			Debug.Log("GEMS, Check login 2");
			if (resultCallback != null)
			{
				resultCallback(true);
			}
		}
	}

	private IEnumerator DownloadProgress(string method, Action<bool, SyncDO> resultCallback)
	{
		SyncDO syncDO = new SyncDO();
		syncDO.method = method;
		syncDO.token = activeStateManager.GetAccessToken();
		// The coroutine resumes only after the request completes.
		WWW www = SendRequest(syncDO);
		yield return www;
		string responseString;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("GEMS, Download progress, response error = " + www.error);
			if (resultCallback != null)
			{
				resultCallback(false, null);
			}
		}
		else
		{
			// The response is decrypted with the same user-id key used for the request.
			responseString = Decrypt(www.bytes, activeStateManager.GetUserId());
			Debug.Log("GEMS, Download progress, response string = " + responseString);
			try
			{
				syncDO = JsonReader.Deserialize<SyncDO>(responseString);
			}
			catch (Exception ex)
			{
				Debug.Log(ex.ToString());
				syncDO = null;
			}
			// Parse errors, server result codes and missing payloads all give the same failure
			// callback with a null envelope.
			if (syncDO == null || syncDO.resultCode != 0 || syncDO.syncProgressDO == null)
			{
				if (resultCallback != null)
				{
					resultCallback(false, null);
				}
			}
			else if (resultCallback != null)
			{
				resultCallback(true, syncDO);
			}
		}
	}

	private IEnumerator UploadProgress(SyncDO syncDO)
	{
		return UploadProgress(syncDO, MethodUpload);
	}

	private IEnumerator UploadProgress(SyncDO syncDO, string method)
	{
		Debug.Log("GEMS, Upload progress");
		// Copies the deltas before yielding, so a merge that starts during the request cannot
		// change what this upload restores.
		Dictionary<string, int> sent = new Dictionary<string, int>(sentDeltas);
		// Flag fields are refreshed after the merge, so they include any flags the merge just
		// stored locally.
		syncDO.FillFlags();
		syncDO.method = method;
		syncDO.token = activeStateManager.GetAccessToken();
		WWW www = SendRequest(syncDO);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Debug.Log("GEMS, Upload progress, response = " + www.text);
		}
		else
		{
			Debug.Log("GEMS, Upload progress, response error = " + www.error);
			// The server kept its old counts, so the local changes sent with this upload are
			// counted again for the next sync.
			foreach (KeyValuePair<string, int> delta in sent)
			{
				// Adds each sent delta back to whatever has built up since. For example, a saved 5
				// plus a new 2 gives 7.
				PlayerPrefs.SetInt(delta.Key, PlayerPrefs.GetInt(delta.Key, 0) + delta.Value);
			}
		}
		// Cleared whether the upload succeeded or failed, so later syncs are never blocked by this
		// one.
		IsUpdating = false;
	}

	private SyncDO SaveFullData(SyncDO syncDO)
	{
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		// Collects the levels the server is missing; these become the only levels in the upload.
		Dictionary<string, int> localOnlyLevels = new Dictionary<string, int>();
		if (syncProgressDO.completedLevels != null)
		{
			foreach (KeyValuePair<string, int> completedLevel in syncProgressDO.completedLevels)
			{
				if (!GameStateManager.Instance.IsCompleted(completedLevel.Key))
				{
					GameStateManager.Instance.SetLevelCompleted(completedLevel.Key);
				}
				// Best results merge by maximum, so neither side's higher score is lost.
				if (completedLevel.Value > PlayerPrefs.GetInt("BestResult_" + completedLevel.Key, 0))
				{
					PlayerPrefs.SetInt("BestResult_" + completedLevel.Key, completedLevel.Value);
				}
			}
		}
		else
		{
			syncProgressDO.completedLevels = new Dictionary<string, int>();
		}
		// Runs after the server levels are applied, so levels just taken from the server are not
		// listed as local-only.
		foreach (string completedLevelId in GameStateManager.Instance.CompletedLevels)
		{
			if (GameStateManager.Instance.IsCompleted(completedLevelId) && !syncProgressDO.completedLevels.ContainsKey(completedLevelId))
			{
				localOnlyLevels.Add(completedLevelId, PlayerPrefs.GetInt("BestResult_" + completedLevelId, 0));
			}
		}
		syncProgressDO.completedLevels = localOnlyLevels;
		if (syncProgressDO.mapPiecesState != null)
		{
			// Each piece keeps the higher of the server and local states, and the payload entry is
			// set to that higher value for upload.
			for (int i = 0; i < syncProgressDO.mapPiecesState.Count; i++)
			{
				if (syncProgressDO.mapPiecesState[i] > PlayerPrefs.GetInt("MapPieceState_Map" + (i + 1), 0))
				{
					PlayerPrefs.SetInt("MapPieceState_Map" + (i + 1), syncProgressDO.mapPiecesState[i]);
				}
				else
				{
					syncProgressDO.mapPiecesState[i] = PlayerPrefs.GetInt("MapPieceState_Map" + (i + 1), 0);
				}
			}
		}
		else
		{
			syncProgressDO.mapPiecesState = new List<int>();
			// With no server map data, sends the local state of pieces 1 to 24.
			for (int j = 0; j < 24; j++)
			{
				syncDO.syncProgressDO.mapPiecesState.Add(PlayerPrefs.GetInt("MapPieceState_Map" + (j + 1), 0));
			}
		}
		// Counts merge after levels and map, and before the flags below are applied.
		SaveCommonData(syncDO);
		// Ads can only be switched off by a sync, never back on.
		if (syncProgressDO.removedAds && !PlayerData.Instance.IsDisabledAds)
		{
			PlayerData.Instance.IsDisabledAds = true;
		}
		if (syncProgressDO.selectedEpisode >= 0)
		{
			GameStateManager.Instance.SelectedEpisode = syncProgressDO.selectedEpisode;
		}
		// Tutorials, chests and quests are only ever marked done from the server lists, never
		// undone.
		if (syncProgressDO.tutorialState.Count != 0)
		{
			foreach (int tutorialType in syncProgressDO.tutorialState)
			{
				PlayerPrefs.SetInt("TutorialType" + (TutorialType)tutorialType, 1);
			}
		}
		// The timed bonus is taken from the server whenever the server has a start time, and it
		// replaces the local one.
		if (syncProgressDO.crystalBonusTime > 0)
		{
			PlayerPrefsUtils.SetDateTime("CrystalsBonusTimeStartTime", new DateTime(syncProgressDO.crystalBonusTime));
			PlayerPrefs.SetInt("CrystalsBonusTimeSeconds", syncProgressDO.crystalBonusDuration);
		}
		// Counters and flags keep the larger of the local and server values.
		PlayerPrefs.SetInt("MapActivated", Math.Max(PlayerPrefs.GetInt("MapActivated", 0), syncProgressDO.mapActivated));
		PlayerPrefs.SetInt("PurchasesCount", Math.Max(PlayerPrefs.GetInt("PurchasesCount", 0), syncProgressDO.purchasesCount));
		if (syncProgressDO.unlimLivesStart > 0)
		{
			PlayerPrefsUtils.SetDateTime("UnlimitedLivesStartTime", new DateTime(syncProgressDO.unlimLivesStart));
			PlayerPrefs.SetInt("UnlimitedLivesSeconds", syncProgressDO.unlimLivesDuration);
		}
		PlayerPrefs.SetInt("StarterPackPurchased", Math.Max(PlayerPrefs.GetInt("StarterPackPurchased", 0), syncProgressDO.starterPackPurchased));
		if (syncProgressDO.starterPackShown > 0) PlayerPrefsUtils.SetDateTime("StarterPackShown", new DateTime(syncProgressDO.starterPackShown));
		if (syncProgressDO.threeStarsChestState.Count != 0)
		{
			foreach (int episodeId in syncProgressDO.threeStarsChestState)
			{
				PlayerPrefs.SetInt("ThreeStarsChestGot" + episodeId, 1);
			}
		}
		if (syncProgressDO.chestState.Count != 0)
		{
			foreach (string chestId in syncProgressDO.chestState)
			{
				PlayerPrefs.SetInt("ChestState_" + chestId, (int)AddContentState.Received);
			}
		}
		if (syncProgressDO.questState.Count != 0)
		{
			foreach (string questId in syncProgressDO.questState)
			{
				PlayerPrefs.SetInt("QuestState_" + questId, (int)AddContentState.Received);
			}
		}
		return syncDO;
	}

	private DateTime GetDateSecondsAgo(int seconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		// Returns the server time moved back by the given seconds. For example, 90 gives a time
		// one and a half minutes earlier.
		return Singleton<ConsoleUtils>.Instance.ServerTime - timeSpan;
	}

	private void SaveCoinsData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save coins");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.coins != ValuesIgnoreValue)
		{
			// The delta is the net change made locally since the last merge.
			int delta = PlayerPrefs.GetInt("CoinsDelta", 0);
			sentDeltas["CoinsDelta"] = delta;
			int total = syncProgressDO.coins + delta;
			Debug.Log("GEMS, Local coins = " + PlayerData.Instance.CoinsCount);
			Debug.Log("GEMS, Server coins = " + syncProgressDO.coins);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result coins = " + total);
			// Server count plus local delta, floored at zero. For example, server 100 and delta
			// -30 give 70, while delta -150 gives 0.
			PlayerData.Instance.CoinsCount = ((total >= 0) ? total : 0);
		}
		// The payload now holds the merged local count that goes up in the upload, or the
		// unchanged local count when the server sent ValuesIgnoreValue.
		syncProgressDO.coins = PlayerData.Instance.CoinsCount;
		// The delta resets even when the server count was ignored; UploadProgress re-adds it only
		// if the upload fails.
		PlayerPrefs.SetInt("CoinsDelta", 0);
	}

	private void SaveSpinsData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save spins");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.spins != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("TotemSpinsDelta", 0);
			sentDeltas["TotemSpinsDelta"] = delta;
			int total = syncProgressDO.spins + delta;
			Debug.Log("GEMS, Local spins = " + PlayerData.Instance.SpinsCount);
			Debug.Log("GEMS, Server spins = " + syncProgressDO.spins);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result spins = " + total);
			PlayerData.Instance.SpinsCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.spins = PlayerData.Instance.SpinsCount;
		PlayerPrefs.SetInt("TotemSpinsDelta", 0);
	}

	private void SaveReverseData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save reverse");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.reverse != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("RBD", 0);
			sentDeltas["RBD"] = delta;
			int total = syncProgressDO.reverse + delta;
			Debug.Log("GEMS, Local reverse = " + PlayerData.Instance.ReverseBonusCount);
			Debug.Log("GEMS, Server reverse = " + syncProgressDO.reverse);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result reverse = " + total);
			PlayerData.Instance.ReverseBonusCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.reverse = PlayerData.Instance.ReverseBonusCount;
		PlayerPrefs.SetInt("RBD", 0);
	}

	private void SaveMagnetData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save magnet");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.magnet != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("MBD", 0);
			sentDeltas["MBD"] = delta;
			int total = syncProgressDO.magnet + delta;
			Debug.Log("GEMS, Local magnet = " + PlayerData.Instance.MagnetBonusCount);
			Debug.Log("GEMS, Server magnet = " + syncProgressDO.magnet);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result magnet = " + total);
			PlayerData.Instance.MagnetBonusCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.magnet = PlayerData.Instance.MagnetBonusCount;
		PlayerPrefs.SetInt("MBD", 0);
	}

	private void SaveHammerData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save hammer");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.hammer != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("HBD", 0);
			sentDeltas["HBD"] = delta;
			int total = syncProgressDO.hammer + delta;
			Debug.Log("GEMS, Local hammer = " + PlayerData.Instance.HammerBonusCount);
			Debug.Log("GEMS, Server hammer = " + syncProgressDO.hammer);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result hammer = " + total);
			PlayerData.Instance.HammerBonusCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.hammer = PlayerData.Instance.HammerBonusCount;
		PlayerPrefs.SetInt("HBD", 0);
	}

	private void SaveShuffleData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save shuffle");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.shuffle != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("SBD", 0);
			sentDeltas["SBD"] = delta;
			int total = syncProgressDO.shuffle + delta;
			Debug.Log("GEMS, Local shuffle = " + PlayerData.Instance.ShuffleBonusCount);
			Debug.Log("GEMS, Server shuffle = " + syncProgressDO.shuffle);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result shuffle = " + total);
			PlayerData.Instance.ShuffleBonusCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.shuffle = PlayerData.Instance.ShuffleBonusCount;
		PlayerPrefs.SetInt("SBD", 0);
	}

	private void SaveCrystalsData(SyncDO syncDO)
	{
		Debug.Log("GEMS, Save crystals");
		SyncProgressDO syncProgressDO = syncDO.syncProgressDO;
		if (syncProgressDO.crystals != ValuesIgnoreValue)
		{
			int delta = PlayerPrefs.GetInt("CrystalsDelta", 0);
			sentDeltas["CrystalsDelta"] = delta;
			int total = syncProgressDO.crystals + delta;
			Debug.Log("GEMS, Local crystals = " + PlayerData.Instance.CrystalsCount);
			Debug.Log("GEMS, Server crystals = " + syncProgressDO.crystals);
			Debug.Log("GEMS, delta = " + delta);
			Debug.Log("GEMS, Result crystals = " + total);
			PlayerData.Instance.CrystalsCount = ((total >= 0) ? total : 0);
		}
		syncProgressDO.crystals = PlayerData.Instance.CrystalsCount;
		PlayerPrefs.SetInt("CrystalsDelta", 0);
	}

	private WWW SendRequest(SyncDO syncDO)
	{
		// The URL carries the app id, the user id and a fixed sync type value.
		string url = string.Format(ProgressUrl, Singleton<ConsoleUtils>.Instance.appId, activeStateManager.GetUserId(), "FB");
		string requestBody = JsonWriter.Serialize(syncDO);
		Debug.Log("GEMS, Request url = " + url);
		Debug.Log("GEMS, Request method = " + syncDO.method);
		// A WWW built with a body is sent as a POST of the encrypted JSON bytes.
		return new WWW(url, Encrypt(requestBody, activeStateManager.GetUserId()));
	}

	private byte[] Encrypt(string text, string keyId)
	{
		SHA1 sha1 = SHA1.Create();
		// The key is the lowercase hex SHA-1 of the user id, so 40 characters; Decrypt derives the
		// same key.
		string key = HexStringFromBytes(sha1.ComputeHash(Encoding.UTF8.GetBytes(keyId)));
		BlowFish blowFish = new BlowFish(key);
		return blowFish.Encrypt_ECB(Encoding.UTF8.GetBytes(text));
	}

	private string Decrypt(byte[] data, string keyId)
	{
		SHA1 sha1 = SHA1.Create();
		string key = HexStringFromBytes(sha1.ComputeHash(Encoding.UTF8.GetBytes(keyId)));
		BlowFish blowFish = new BlowFish(key);
		return Encoding.UTF8.GetString(blowFish.Decrypt_ECB(data));
	}

	private string HexStringFromBytes(byte[] bytes)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (byte b in bytes)
		{
			// "x2" gives two lowercase hex digits per byte, so 0x0A becomes "0a".
			stringBuilder.Append(b.ToString("x2"));
		}
		return stringBuilder.ToString();
	}
}
