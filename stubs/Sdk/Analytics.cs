// Stand-ins for the analytics SDKs (Google Analytics v4, Flurry, Firebase, Facebook app events): each call
// is written to the log with its values.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string trackingCode;
    public string bundleIdentifier;
    public string bundleVersion;

    public void SetDryRun(bool dryRun) => Engine.Write("[ga] dry run " + dryRun);
    public void SetUserIDOverride(string userId) => Engine.Write("[ga] user " + userId);
    public void SetOnTracker(string field, object value) => Engine.Write("[ga] set " + field + " = " + value);
    public void LogEvent(string category, string action, string label) => Engine.Write("[ga] event " + category + "/" + action + "/" + label);
    public void LogTransaction(string transactionId, string affiliation, double revenue, double tax, double shipping, string currency) =>
        Engine.Write("[ga] transaction " + transactionId + " " + revenue + " " + currency);
    public void LogItem(string transactionId, string name, string sku, string category, double price, long quantity, string currency) =>
        Engine.Write("[ga] item " + transactionId + " " + name + " " + price + " " + currency);
}

public class Fields
{
    public static readonly Fields CUSTOM_DIMENSION = new Fields();
    public override string ToString() => "&cd";
}

public class EventHitBuilder
{
    public EventHitBuilder SetCustomDimension(int index, string value)
    {
        Engine.Write("[ga] dimension " + index + " = " + value);
        return this;
    }
}

namespace KHD
{
    public class SingletonCrossSceneAutoCreate<T> where T : new()
    {
        static T instance;
        public static T Instance => instance ??= new T();
    }

    public class FlurryAnalytics
    {
        public void SetAppVersion(string version) => Engine.Write("[flurry] version " + version);
        public void SetUserId(string userId) => Engine.Write("[flurry] user " + userId);
        public void StartSession(string apiKey, bool sendErrorsToFlurry) => Engine.Write("[flurry] session " + apiKey);
        public void LogEvent(string eventName) => Engine.Write("[flurry] event " + eventName);
        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) =>
            Engine.Write("[flurry] event " + eventName + (parameters == null ? "" : " " + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value))));
    }

    public static class FlurryAnalyticsAndroid
    {
        public static void LogPayment(string productName, string productId, int quantity, double price, string currency, string transactionId, Dictionary<string, string> parameters) =>
            Engine.Write("[flurry] payment " + productId + " " + price + " " + currency + " " + transactionId);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventLevelUp = "level_up";
        public const string EventPostScore = "post_score";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string ParameterLevel = "level";
        public const string ParameterScore = "score";
        public const string ParameterValue = "value";

        public static void SetUserId(string userId) => Engine.Write("[firebase] user " + userId);
        public static void LogEvent(string name) => Engine.Write("[firebase] event " + name);
        public static void LogEvent(string name, string parameter, string value) => Engine.Write("[firebase] event " + name + " " + parameter + "=" + value);
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Engine.Write("[firebase] event " + name + " " + string.Join(",", parameters.Select(p => p.name + "=" + p.value)));
    }
}
