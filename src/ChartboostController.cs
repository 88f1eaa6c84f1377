using System;
using ChartboostSDK;
using UnityEngine;

/// <summary>
/// Chartboost provider; SDK events are global, so the pending callback fields decide who gets the
/// result.
/// </summary>
public class ChartboostController : IFSAdsProvider, IVideoAdsProvider
{
    private Action<CBLocation, int> successDelegate;
    private Action<CBLocation, CBImpressionError> failDelegate;
    private Action<CBLocation> willDisplayDelegate;
    private Action<CBLocation> closeDelegate;
    private Action<CBLocation> closeFSDelegate;

    private Action<bool, bool> externalCallback;
    private Action externalFSCallback;

    /// <summary>
    /// Set once a video starts to display, so later load failures do not report a failed show.
    /// </summary>
    private bool ignoreFail;

    public ChartboostController()
    {
        successDelegate = (CBLocation location, int reward) => {
            CallExternalCallback(true, true);
            PrepareVideoAd();
        };

        failDelegate = delegate(CBLocation location, CBImpressionError error) {
            if (ignoreFail)
            {
                return;
            }
            Singleton<AudioController>.Instance.ResumeMusic();
            CallExternalCallback(false, false);
        };

        closeDelegate = delegate(CBLocation location)
		{
			Singleton<AudioController>.Instance.ResumeMusic();
			CallExternalCallback(true, false);
			PrepareVideoAd();
		};
		closeFSDelegate = delegate(CBLocation location)
		{
			Singleton<AudioController>.Instance.ResumeMusic();
			CallExternalFSCallback();
        };

        willDisplayDelegate = delegate (CBLocation location)
        {
            // From here on failures are ignored until the next ShowVideoAd resets the flag.
            ignoreFail = true;
        };

        Chartboost.didCompleteRewardedVideo += successDelegate;
        Chartboost.didFailToLoadRewardedVideo += failDelegate;
        Chartboost.didCloseRewardedVideo += closeDelegate;
        Chartboost.willDisplayVideo += willDisplayDelegate;

		Chartboost.didCloseInterstitial += closeFSDelegate;
		// A click also ends the interstitial, since the caller has to resume either way.
		Chartboost.didClickInterstitial += closeFSDelegate;
    }

    public void CacheFSAd(string levelTitle)
    {
        if (!Chartboost.hasInterstitial(CBLocation.Default))
		{
			Chartboost.cacheInterstitial(CBLocation.Default);
		}
    }

    public bool ShowFSAd(string levelTitle, Action callback)
    {
        // Stored before the availability check, so a failed show still leaves this callback
        // pending for a later close event.
        externalFSCallback = callback;
        if (!Chartboost.hasInterstitial(CBLocation.Default))
        {
            return false;
        }

		// Music is paused during the ad and resumed by the close, click or fail handlers.
		Singleton<AudioController>.Instance.PauseMusic();
		Chartboost.showInterstitial(CBLocation.Default);
        return true;
    }

    public void PrepareVideoAd()
    {
        if (!Chartboost.hasRewardedVideo(CBLocation.Default))
        {
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }
    }

    public void ShowVideoAd(Action<bool, bool> callback)
    {
        externalCallback = callback;
        if (Chartboost.hasRewardedVideo(CBLocation.Default))
        {
            ignoreFail = false;
            Singleton<AudioController>.Instance.PauseMusic();
            Chartboost.showRewardedVideo(CBLocation.Default);
        }
        else
        {
            CallExternalCallback(false, false);
        }
    }

    private void CallExternalCallback(bool loaded, bool success)
    {
        if (externalCallback != null)
        {
            externalCallback(loaded, success);
        }
        // Cleared after the call so one result reaches the caller only once.
        externalCallback = null;
    }

    private void CallExternalFSCallback()
    {
        if (externalFSCallback != null)
        {
            externalFSCallback();
        }
        externalFSCallback = null;
    }
}
