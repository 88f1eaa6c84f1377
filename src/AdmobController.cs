using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Admob provider for both interstitials and rewarded video; the rewarded video object is a shared
/// SDK singleton.
/// </summary>
public class AdmobController : IFSAdsProvider, IVideoAdsProvider
{
    private InterstitialAd fsAd;
    private EventHandler<EventArgs> eHandler;
    private Action<bool, bool> externalCallback;

    public AdmobController()
    {
        // A reward fires before the close event, so the caller sees (true, true) first and the
        // later (true, false) finds the callback already cleared.
        EventHandler<Reward> rewardHandler = delegate(object obj, Reward reward) {
            CallExternalCallback(true, true);
        };
        EventHandler<EventArgs> closeHandler = delegate (object obj, EventArgs eventArgs)
        {
            CallExternalCallback(true, false);
            // Reloads right after closing so the next rewarded video is ready.
            PrepareVideoAd();
        };

        RewardBasedVideoAd.Instance.OnAdRewarded += rewardHandler;
        RewardBasedVideoAd.Instance.OnAdClosed += closeHandler;
    }

    public void CacheFSAd(string levelTitle)
    {
        // Only one interstitial is kept; a loaded or loading ad is reused until it has been shown.
        if (fsAd != null)
        {
            return;
        }
        fsAd = new InterstitialAd(BuildConfigurator.Instance.Ads.AdmobFSId);
        AdRequest request = new AdRequest.Builder().Build();
        fsAd.LoadAd(request);
    }

    public bool ShowFSAd(string levelTitle, Action callback)
    {
        if (fsAd == null || !fsAd.IsLoaded())
        {
            return false;
        }

        eHandler = delegate(object obj, EventArgs args)
        {
            if (callback != null)
            {
                callback();
            }
            // The handler unhooks itself and drops the ad so the next CacheFSAd builds a fresh
            // one.
            fsAd.OnAdClosed -= eHandler;
            fsAd = null;
        };

        fsAd.OnAdClosed += eHandler;
        fsAd.Show();
        return true;
    }

    public void PrepareVideoAd()
    { 
        if (!RewardBasedVideoAd.Instance.IsLoaded())
        {
            LoadRewardedVideo();
        } 
    }

    public void ShowVideoAd(Action<bool, bool> callback)
    {
        externalCallback = callback;

        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            CallExternalCallback(false, false);
        } 
    }

    private void LoadRewardedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        RewardBasedVideoAd.Instance.LoadAd(request, BuildConfigurator.Instance.Ads.AdmobRewardedId);
    }

    /// <summary>
    /// Calls back after a short LeanTween delay rather than inside the SDK event; the callback is
    /// cleared after it runs so it fires at most once.
    /// </summary>
    private void CallExternalCallback(bool loaded, bool success)
    {
        if (externalCallback != null)
        {
            LeanTween.delayedCall(0.1f, delegate ()
            {
                externalCallback(loaded, success);
                externalCallback = null;
            });
        }
    }
}
