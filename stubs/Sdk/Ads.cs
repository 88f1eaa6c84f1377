// Stand-ins for the ad SDKs (GoogleMobileAds, ChartboostSDK, UnityEngine.Advertisements): they take every
// request and never have an ad, so the game always takes its no-ad branch. Each request is logged.
using System;
using StandIn;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Engine.Write("[ads] admob interstitial requested: none available");
        public bool IsLoaded() => false;
        public void Show() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public bool IsLoaded() => false;
        public void LoadAd(AdRequest request, string adUnitId) => Engine.Write("[ads] admob video requested: none available");
        public void Show() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public class CBImpressionError { }

    public static class Chartboost
    {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> willDisplayVideo;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;

        public static bool hasInterstitial(CBLocation location) => false;
        public static void cacheInterstitial(CBLocation location) => Engine.Write("[ads] chartboost interstitial requested: none available");
        public static void showInterstitial(CBLocation location) => didCloseInterstitial?.Invoke(location);
        public static bool hasRewardedVideo(CBLocation location) => false;
        public static void cacheRewardedVideo(CBLocation location)
        {
            Engine.Write("[ads] chartboost video requested: none available");
            didFailToLoadRewardedVideo?.Invoke(location, new CBImpressionError());
        }
        public static void showRewardedVideo(CBLocation location) => didFailToLoadRewardedVideo?.Invoke(location, new CBImpressionError());
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static void Initialize(string appId) => isInitialized = true;
        public static bool IsReady() => false;
        public static void Show(string placementId, ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Failed);
    }
}
