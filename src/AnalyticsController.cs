/*
 * Reports gameplay, store, ad, tutorial and launch events to Google Analytics, Flurry and
 * Firebase. Most public Register methods return at once when IsStatisticsDisabled is true.
 * Otherwise they build a label or parameter set and pass it to the private RegisterGAEvent,
 * RegisterFlurryEvent and RegisterFirebaseEvent helpers, each of which writes a console line and
 * then checks its own provider switch in the build config. Init fills in gaTracker from the build
 * config and PlayerData and starts the Flurry session before sending the launch events. Level
 * events turn a raw episode number into a LevelType, and for standard levels into a pack-relative
 * episode, before formatting labels.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class AnalyticsController : Singleton<AnalyticsController>
{
    private const string CommonEvent = "Common";
    private const string TutorialEvent = "Tutorial";
    private const string ProgressEvent = "Progress";
    private const string ProgressDayEvent = "ProgressDay";
    private const string ResultEvent = "Result";
    private const string FinanceEvent = "Finance";
    private const string TotemEvent = "Totems";
    private const string GameEvent = "Game";
    private const string AdsEvent = "Ads";
    /// <summary>
    /// Assigned outside this class; Init writes its tracking code, bundle data and user id, and
    /// SetGADimensions and the purchase path write to it directly.
    /// </summary>
    public GoogleAnalyticsV4 gaTracker;

    /// <summary>
    /// Master switch: the inverse of BuildTypeSettings.StatisticsCollection. When it is true, the
    /// public methods that check it send nothing to any of the three providers.
    /// </summary>
    public bool IsStatisticsDisabled
    {
        get
        {
            return !Singleton<BuildTypeSettings>.Instance.StatisticsCollection;
        }
    }

    #region General
    /// <summary>
    /// Configures every enabled provider with the current user id, then sends the launch events.
    /// Nothing is configured when statistics are disabled.
    /// </summary>
    public void Init()
    {
        if (IsStatisticsDisabled) return;

        gaTracker.trackingCode = BuildConfigurator.Instance.Common.GoogleAnalyticsApiKey;
        gaTracker.bundleIdentifier = BuildConfigurator.Instance.GetBundleId();
        gaTracker.bundleVersion = BraviNor.PlatformUtils.Common.GetAppVersionString();
        // The tracker is set up even when Google Analytics is off in the build config, but it is
        // put in dry-run mode.
        gaTracker.SetDryRun(!BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled);
        gaTracker.SetUserIDOverride(PlayerData.Instance.UserId);

        // Dimensions are set before RegisterFirstLaunch and RegisterLaunch below, so those hits
        // carry them.
        SetGADimensions();

        if (BuildConfigurator.Instance.Common.FlurryAnalyticsEnabled)
        {
            KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.SetAppVersion(BraviNor.PlatformUtils.Common.GetAppVersionString());
            KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.SetUserId(PlayerData.Instance.UserId);
            KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.StartSession(BuildConfigurator.Instance.Common.FlurryApiKey, false);
        }

        if (BuildConfigurator.Instance.Common.FirebaseAnalyticsEnabled)
        {
            Firebase.Analytics.FirebaseAnalytics.SetUserId(PlayerData.Instance.UserId);
        }

        // A first launch sends both the FirstLaunch event and the ordinary Launch event, because
        // RegisterLaunch runs on every Init.
        if (Singleton<Bravinor.ConsoleUtils>.Instance.IsFirstLaunch)
            RegisterFirstLaunch();
        RegisterLaunch();

        // Facebook app activation happens only once FacebookStateManager reports that Facebook is
        // initialized.
        if (FacebookStateManager.Instance.IsInitialized())
            Facebook.Unity.FB.ActivateApp();
    }

    /// <summary>
    /// Pushes PlayerData's current UserId again to each enabled provider and reapplies the GA
    /// dimensions. Unlike Init, the GA override is skipped when GA is disabled.
    /// </summary>
    public void RefreshUserId()
    {
        if (IsStatisticsDisabled) return;

        if (BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled){
            gaTracker.SetUserIDOverride(PlayerData.Instance.UserId);
        }

        if (BuildConfigurator.Instance.Common.FlurryAnalyticsEnabled){
            KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.SetUserId(PlayerData.Instance.UserId);
        }
        if (BuildConfigurator.Instance.Common.FirebaseAnalyticsEnabled)
        {
            Firebase.Analytics.FirebaseAnalytics.SetUserId(PlayerData.Instance.UserId);
        }
        SetGADimensions();
    }

    /// <summary>
    /// Dimension keys are the Fields.CUSTOM_DIMENSION name followed by an index. Dimension 1
    /// becomes "1" once PurchasesCount is above 0, dimension 2 becomes "1" while sync is enabled,
    /// dimension 3 is always the day count, and dimension 4 is "1" on a first launch. This method
    /// only sets dimensions 1, 2 and 4 and never clears them. It checks neither the statistics
    /// switch nor the GA switch.
    /// </summary>
    public void SetGADimensions()
    {
        if (PlayerPrefs.GetInt("PurchasesCount", 0) > 0)
            gaTracker.SetOnTracker(Fields.CUSTOM_DIMENSION.ToString() + "1", "1");
        if (Singleton<SyncController>.Instance.IsSyncEnabled)
            gaTracker.SetOnTracker(Fields.CUSTOM_DIMENSION.ToString() + "2", "1");
        gaTracker.SetOnTracker(Fields.CUSTOM_DIMENSION.ToString() + "3", PlayerData.Instance.DaysFromFirstLaunch.ToString());

        if (Singleton<Bravinor.ConsoleUtils>.Instance.IsFirstLaunch)
            gaTracker.SetOnTracker(Fields.CUSTOM_DIMENSION.ToString() + "4", "1");
    }

    public void RegisterFirstLaunch()
    {
        if (IsStatisticsDisabled) return;

        // The FirstLaunch label is a fixed "0", while the Launch event below carries the day
        // count.
        RegisterGAEvent(CommonEvent, "FirstLaunch", "0");
        RegisterFlurryEvent(CommonEvent + ".FirstLaunch");
    }

    public void RegisterLaunch()
    {
        if (IsStatisticsDisabled) return;

        RegisterGAEvent(CommonEvent, "Launch", PlayerData.Instance.DaysFromFirstLaunch);
        // AddDayToParams(null) builds a fresh dictionary that holds a "Day" entry only when the
        // day count is 0 or more.
        RegisterFlurryEvent(CommonEvent + ".Launch", AddDayToParams(null));
        RegisterFirebaseEvent(Firebase.Analytics.FirebaseAnalytics.EventAppOpen);
    }

    #endregion
    #region Tutorial

    public void RegisterTutorialCompleted(string tutorialId)
    {
        if (IsStatisticsDisabled) return;

        // The same tutorialId is used as the GA label, as the last segment of the Flurry event
        // name and as the Firebase value parameter.
        RegisterGAEvent(TutorialEvent, "Completed", tutorialId);
        RegisterFlurryEvent(TutorialEvent + ".Completed." + tutorialId, AddDayToParams(null));
        RegisterFirebaseEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialComplete, Firebase.Analytics.FirebaseAnalytics.ParameterValue, tutorialId);
    }

    #endregion
    #region Progress

    /// <summary>
    /// Example: a standard episode whose pack index is 2, with level 4, gives the label
    /// "Level_2_5". The Progress event carries the try count and ProgressDay carries the days since
    /// first launch. Firebase gets level_up with GetLevelNumber(2, 5) = 25.
    /// </summary>
    public void RegisterLevelCompleted(int episode, int level, int tries)
    {
        if (IsStatisticsDisabled) return;

        LevelType levelType = GetLevelTypeByEpisode(episode);

        // Only standard episodes are remapped to a pack-relative index. Bonus, quest and totem
        // labels keep the raw episode number.
        if (levelType == LevelType.Standart)
            episode = LevelsStorage.Instance.GetPackEpisodeIndex(episode);
        string labelName = GetLevelLabel(levelType, episode, level + 1);
        RegisterGAEvent(ProgressEvent, labelName, tries);
        RegisterGAEvent(ProgressDayEvent, labelName, PlayerData.Instance.DaysFromFirstLaunch);
        // Only standard levels reach Firebase.
        if (levelType == LevelType.Standart)
        {
            RegisterFirebaseEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelUp, Firebase.Analytics.FirebaseAnalytics.ParameterLevel, GetLevelNumber(episode, level + 1).ToString());
        }
    }

    /// <summary>
    /// Sends one Result event valued by time. A GA event is sent for each booster-used count only
    /// when that count is above 0, but the five "Left" counts are always sent, even when they are
    /// zero.
    /// </summary>
    public void RegisterLevelResult(int episode, int level, int time, int reverseUsed, int hammerUsed, int magnetUsed, int shuffleUsed, int continueUsed, int coinsLeft, int reverseLeft, int hammerLeft, int magnetLeft, int shuffleLeft)
    {
        if (IsStatisticsDisabled) return;

        LevelType levelType = GetLevelTypeByEpisode(episode);

        if (levelType == LevelType.Standart)
            episode = LevelsStorage.Instance.GetPackEpisodeIndex(episode);
        string eventLabelName = GetLevelLabel(levelType, episode, level + 1);
        RegisterGAEvent(ResultEvent, eventLabelName, time);
        if (reverseUsed > 0)
            RegisterGAEvent("ReverseUsed", eventLabelName, reverseUsed);
        if (hammerUsed > 0)
            RegisterGAEvent("HammerUsed", eventLabelName, hammerUsed);
        if (magnetUsed > 0)
            RegisterGAEvent("MagnetUsed", eventLabelName, magnetUsed);
        if (shuffleUsed > 0)
            RegisterGAEvent("ShuffleUsed", eventLabelName, shuffleUsed);
        if (continueUsed > 0)
            RegisterGAEvent("ContinueUsed", eventLabelName, continueUsed);
        RegisterGAEvent("ReverseLeft", eventLabelName, reverseLeft);
        RegisterGAEvent("HammerLeft", eventLabelName, hammerLeft);
        RegisterGAEvent("MagnetLeft", eventLabelName, magnetLeft);
        RegisterGAEvent("ShuffleLeft", eventLabelName, shuffleLeft);
        RegisterGAEvent("CoinsLeft", eventLabelName, coinsLeft);

        if (levelType == LevelType.Standart)
        {
            // The Firebase post_score event carries the global level number as the level and the
            // time as the score.
            RegisterFirebaseEvent(Firebase.Analytics.FirebaseAnalytics.EventPostScore, Firebase.Analytics.FirebaseAnalytics.ParameterLevel, GetLevelNumber(episode, level + 1).ToString(),
                Firebase.Analytics.FirebaseAnalytics.ParameterScore, time.ToString());
        }
    }

    #endregion
    #region Purchases

    /// <summary>
    /// The event title is storeType plus "Opened". GA gets fromScreen as the label, and Flurry gets
    /// "Finance.&lt;title&gt;" with a FromScreen parameter.
    /// </summary>
    public void RegisterOpenStore (string storeType, string fromScreen) {
        if (IsStatisticsDisabled) return;

        string eventTitle = storeType + "Opened";
        RegisterGAEvent(FinanceEvent, eventTitle, fromScreen);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("FromScreen", fromScreen);
        RegisterFlurryEvent(FinanceEvent + "." + eventTitle, parameters);
    }

    public void RegisterPurchaseClicked(string itemId)
    {
        if (IsStatisticsDisabled) return;

        // GA joins the item id with an underscore, while the Flurry name uses dots.
        RegisterGAEvent(FinanceEvent, "ItemClicked_" + itemId, PlayerData.Instance.DaysFromFirstLaunch);
        RegisterFlurryEvent(FinanceEvent + ".ItemClicked." + itemId, AddDayToParams(null));
    }

    /// <summary>
    /// Registers the purchase with ConsoleUtils before any statistics check. Counting and reporting
    /// happen only after the validation coroutine reports success.
    /// </summary>
    public void RegisterPurchaseCompleted(InAppController.PurchaseResultData result)
    {
        string itemId = result.Item.ToString();
        Singleton<Bravinor.ConsoleUtils>.Instance.RegisterInApp(itemId, result.Info.DefaultPriceInt, result.Receipt, result.Signature);
        // The coroutine runs on this component, so the callback depends on this object staying
        // active until validation ends.
        StartCoroutine(Singleton<Bravinor.ConsoleUtils>.Instance.ValidatePurchase(result.Receipt, result.Signature, res => {
            // A purchase that fails validation is neither counted nor reported.
            if (!res)
                return;

            int purchasesCount = PlayerPrefs.GetInt("PurchasesCount", 0);
            purchasesCount++;
            PlayerPrefs.SetInt("PurchasesCount", purchasesCount);
            // PurchasesCount is incremented before this check, so it keeps counting validated
            // purchases even with statistics off. The count feeds GA dimension 1.
            if (IsStatisticsDisabled) return;

            string transaction = result.TransactionId;
            // When the store gives no transaction id, a lowercase GUID is used, so the GA
            // transaction and item hits share one id.
            if (string.IsNullOrEmpty(transaction))
                transaction = Guid.NewGuid().ToString().ToLower();
            if (BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled)
            {
                // Dimensions are reapplied first, so this transaction already carries dimension 1,
                // now that the count is at least 1.
                SetGADimensions();
                // Tax and shipping are sent as zero, and the localized price is narrowed to float.
                gaTracker.LogTransaction(transaction, "Store", (float)result.Info.LocalizedPrice, 0.00, 0.00, result.Info.LocalizedCurrency);
                gaTracker.LogItem(transaction, itemId, itemId, string.Empty, (float)result.Info.LocalizedPrice, 1, result.Info.LocalizedCurrency);
                RegisterGAEvent(FinanceEvent, "ItemPurchased_" + itemId, PlayerData.Instance.DaysFromFirstLaunch);
            }
            if (BuildConfigurator.Instance.Common.FlurryAnalyticsEnabled)
            {
                KHD.FlurryAnalyticsAndroid.LogPayment(itemId, itemId, 1, (float)result.Info.LocalizedPrice, result.Info.LocalizedCurrency, transaction, null);
                RegisterFlurryEvent(FinanceEvent + ".ItemPurchased." + itemId, AddDayToParams(null));
            }
            // An exception from Facebook is written to the log instead of escaping the validation
            // callback.
            try
            {
                if (FacebookStateManager.Instance.IsInitialized())
                    Facebook.Unity.FB.LogPurchase((float)result.Info.LocalizedPrice, result.Info.LocalizedCurrency, null);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }));
    }

    #endregion
    #region Totems

    /// <summary>
    /// The three totem events below all send the day count as the GA value and a "Day" parameter to
    /// Flurry.
    /// </summary>
    public void RegisterOpenTotems()
    {
        if (IsStatisticsDisabled) return;

        RegisterGAEvent(TotemEvent, "Opened", PlayerData.Instance.DaysFromFirstLaunch);
        RegisterFlurryEvent(TotemEvent + ".Opened", AddDayToParams(null));
    }

    public void RegisterUnlockTotems()
    {
        if (IsStatisticsDisabled) return;

        RegisterGAEvent(TotemEvent, "Unlocked", PlayerData.Instance.DaysFromFirstLaunch);
        RegisterFlurryEvent(TotemEvent + ".Unlocked", AddDayToParams(null));
    }

    public void RegisterTotemsSpin()
    {
        if (IsStatisticsDisabled) return;

        RegisterGAEvent(TotemEvent, "Spinned", PlayerData.Instance.DaysFromFirstLaunch);
        RegisterFlurryEvent(TotemEvent + ".Spinned", AddDayToParams(null));
    }

    public void RegisterTotemsResult(string prize)
    {
        if (IsStatisticsDisabled) return;

        // ResultEvent is reused as the GA action, so the event is category Totems, action
        // "Result", label prize.
        RegisterGAEvent(TotemEvent, ResultEvent, prize);
        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add("Prize", prize);
        RegisterFlurryEvent(TotemEvent + "." + ResultEvent, resultParam);
    }

    #endregion
    #region Ads
    public void RegisterResourceForVideo(string resource, bool result)
    {
        if (IsStatisticsDisabled) return;

        // The result becomes "Success" or "Fail". It is the GA label and the Flurry "Result"
        // parameter under the "<resource>ForVideo" name.
        string resultAct = result ? "Success" : "Fail";
        RegisterGAEvent(AdsEvent, resource + "ForVideo", resultAct);
        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add(ResultEvent, resultAct);
        RegisterFlurryEvent(AdsEvent + "." + resource + "ForVideo", resultParam);
    }

    public void RegisterDailyReward(int day)
    {
        if (IsStatisticsDisabled) return;

        // The GA label is "Day" plus the number, for example "Day3" for day 3. The Flurry event
        // name uses the Ads prefix, while the GA event uses the Game category.
        RegisterGAEvent(GameEvent, "DailyReward", "Day" + day.ToString());
        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add("Day", day.ToString());
        RegisterFlurryEvent(AdsEvent + ".DailyReward", resultParam);
    }
    #endregion
    #region Game Lives

    public void RegisterNoLives()
    {
        if (IsStatisticsDisabled) return;

        // The last completed level string from LevelsStorage is sent as is, as the GA label and
        // the Flurry "Level" parameter.
        string lastLevel = LevelsStorage.Instance.GetLastCompletedLevel();
        RegisterGAEvent(GameEvent, "NoLives", lastLevel);
        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add("Level", lastLevel);
        RegisterFlurryEvent(GameEvent + ".NoLives", resultParam);
    }

    public void RegisterLivesRestored()
    {
        if (IsStatisticsDisabled) return;

        string lastLevel = LevelsStorage.Instance.GetLastCompletedLevel();
        RegisterGAEvent(GameEvent, "LivesRestored", lastLevel);

        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add("Level", lastLevel);
        RegisterFlurryEvent(GameEvent + ".LivesRestored", resultParam);
    }
    #endregion
    #region Booster
    public void RegisterBuyBoosters(string booster, int pack, int episode, int level, bool fromGame)
    {
        if (IsStatisticsDisabled) return;

        LevelType levelType = GetLevelTypeByEpisode(episode);

        if (levelType == LevelType.Standart)
            episode = LevelsStorage.Instance.GetPackEpisodeIndex(episode);
        string labelName = GetLevelLabel(levelType, episode, level + 1);

        // Example: booster "Hammer", pack 3, pack episode 1, level 0 and fromGame true give action
        // "Buy_Hammer_3" and label "Level_1_1_Game". With fromGame false the label ends in a bare
        // underscore, "Level_1_1_".
        RegisterGAEvent(GameEvent, "Buy_" + booster + "_" + pack.ToString(), labelName + "_" + (fromGame ? GameEvent : string.Empty));

        Dictionary<string, string> resultParam = new Dictionary<string, string>();
        resultParam.Add("Level", labelName);
        resultParam.Add(GameEvent, fromGame ? "1" : "0");
        RegisterFlurryEvent(GameEvent + ".Buy." + booster + "." + pack.ToString(), resultParam);
    }
    #endregion
    #region Inner

    /// <summary>
    /// Both Flurry helpers write to the console before checking the Flurry switch, so the log line
    /// appears even when nothing is sent.
    /// </summary>
    private void RegisterFlurryEvent(string eventTitle)
    {
        Debug.Log("FLURRY: Event " + eventTitle);
        if (!BuildConfigurator.Instance.Common.FlurryAnalyticsEnabled) return;

        KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.LogEvent(eventTitle);
    }

    private void RegisterFlurryEvent(string eventTitle, Dictionary<string, string> parameters)
    {
        Debug.Log("FLURRY: Event " + eventTitle);
        if (!BuildConfigurator.Instance.Common.FlurryAnalyticsEnabled) return;

        KHD.SingletonCrossSceneAutoCreate<KHD.FlurryAnalytics>.Instance.LogEventWithParameters(eventTitle, parameters);
    }

    /// <summary>
    /// Wraps the two name/value pairs in Firebase Parameter objects for the multi-parameter
    /// LogEvent overload.
    /// </summary>
    private void RegisterFirebaseEvent(string eventTitle, string parameter, string value, string parameter2, string value2)
    {
        Debug.Log("FIREBASE: Event " + eventTitle);
        if (!BuildConfigurator.Instance.Common.FirebaseAnalyticsEnabled) return;

        Firebase.Analytics.Parameter firebaseParam = new Firebase.Analytics.Parameter(parameter, value);
        Firebase.Analytics.Parameter firebaseParam2 = new Firebase.Analytics.Parameter(parameter2, value2);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(eventTitle, firebaseParam, firebaseParam2);
    }

    private void RegisterFirebaseEvent(string eventTitle, string parameter, string value)
    {
        Debug.Log("FIREBASE: Event " + eventTitle);
        if (!BuildConfigurator.Instance.Common.FirebaseAnalyticsEnabled) return;

        Firebase.Analytics.FirebaseAnalytics.LogEvent(eventTitle, parameter, value);
    }

    private void RegisterFirebaseEvent(string eventTitle)
    {
        Debug.Log("FIREBASE: Event " + eventTitle);
        if (!BuildConfigurator.Instance.Common.FirebaseAnalyticsEnabled) return;

        Firebase.Analytics.FirebaseAnalytics.LogEvent(eventTitle);
    }

    /// <summary>
    /// Converts the numeric value to text, so all GA events go through the string overload.
    /// </summary>
    private void RegisterGAEvent(string eventCategory, string eventTitle, int eventLabel)
    {
        RegisterGAEvent(eventCategory, eventTitle, eventLabel.ToString());
    }

    /// <summary>
    /// Writes "GA: Event category.title.label" to the console, then sends to the tracker only when
    /// GA is enabled in the build config.
    /// </summary>
    private void RegisterGAEvent(string eventCategory, string eventTitle, string eventLabel)
    {
        Debug.Log("GA: Event " + eventCategory + "." + eventTitle + "." + eventLabel);
        if (!BuildConfigurator.Instance.Common.GoogleAnalyticsEnabled) return;

        gaTracker.LogEvent(eventCategory, eventTitle, eventLabel);
    }

    /// <summary>
    /// Accepts null and allocates a new map in that case. Dictionary.Add throws if the map passed
    /// in already holds "Day". A negative day count leaves the map without a Day entry.
    /// </summary>
    private Dictionary<string, string> AddDayToParams(Dictionary<string, string> param)
    {
        if (param == null)
            param = new Dictionary<string, string>();
        int days = PlayerData.Instance.DaysFromFirstLaunch;
        if (days >= 0)
            param.Add("Day", days.ToString());
        return param;
    }

    public enum LevelType
    {
        Standart,
        Bonus,
        Quest,
        Totem
    }

    /// <summary>
    /// Builds "&lt;Prefix&gt;_&lt;episode&gt;_&lt;level&gt;", where the prefix is Level, Bonus,
    /// Quest or Totem. For example, Bonus with episode 7 and level 3 gives "Bonus_7_3".
    /// </summary>
    private string GetLevelLabel(LevelType levelType, int episode, int level)
    {
        StringBuilder builder = new StringBuilder();
        switch (levelType)
        {
            case LevelType.Standart:
                builder.Append("Level");
                break;
            case LevelType.Bonus:
                builder.Append("Bonus");
                break;
            case LevelType.Quest:
                builder.Append("Quest");
                break;
            case LevelType.Totem:
                builder.Append("Totem");
                break;
        }
        builder.Append("_");
        builder.Append(episode.ToString());
        builder.Append("_");
        builder.Append(level.ToString());
        return builder.ToString();
    }

    /// <summary>
    /// The bonus episode is Bonus, the two quest episodes are Quest, the totem episode is Totem, and
    /// every other episode counts as Standard.
    /// </summary>
    private LevelType GetLevelTypeByEpisode(int episode)
    {
        if (episode == LevelsStorage.BonusEpisodeNum)
        {
            return LevelType.Bonus;
        }
        else if (episode == LevelsStorage.SmallQuestEpisodeNum || episode == LevelsStorage.BigQuestEpisodeNum)
        {
            return LevelType.Quest;
        }
        else if (episode == LevelsStorage.TotemEpisodeNum)
            return LevelType.Totem;
        else
            return LevelType.Standart;
    }

    /// <summary>
    /// Treats episodes as 1-based with 20 levels each. Episode 2 and level 5 give (2 − 1) × 20 + 5
    /// = 25. Callers pass the level already incremented by 1.
    /// </summary>
    private int GetLevelNumber(int episode, int level)
    {
        return (episode - 1) * 20 + level;
    }
    #endregion
}
