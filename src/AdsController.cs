using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Front end over all ad networks: tries the preferred provider first, then the others in list
/// order.
/// </summary>
public class AdsController : Singleton<AdsController>, IFSAdsProvider, IVideoAdsProvider
{
    private IFSAdsProvider preferredFSAdProvider;
    private IVideoAdsProvider preferredVideoAdProvider;

    private List<IFSAdsProvider> fsAdProviders = new List<IFSAdsProvider>();
    private List<IVideoAdsProvider> videoAdProviders = new List<IVideoAdsProvider>();

    public bool AdsEnabled
	{
		get
		{
			return !PlayerData.Instance.IsDisabledAds && BuildConfigurator.Instance.Ads.AdsEnabled;
		}
	}

    public AdmobController AdmobController
    {
        get
        {
            return admobController;
        }
    }
    public ChartboostController ChartboostController
    {
        get
        {
            return chartboostController;
        }
    }
    public UnityAdsController UnityAdsController
    {
        get
        {
            return unityAdsController;
        }
    }

    private AdmobController admobController;
    private ChartboostController chartboostController;
    private UnityAdsController unityAdsController;

    void Start()
    {
        PrepareAdProviders();

        // The preferred providers are drawn from the server ad mix, so the draw waits for the
        // config if it has not arrived yet.
        if (Singleton<ServerConfig>.Instance.ConfigUpdated)
        {
            SetPreferredProviders();
        }
        else
        {
            Singleton<ServerConfig>.Instance.OnConfigUpdated += SetPreferredProviders;
        }
    }

    private void PrepareAdProviders()
    {
        admobController = new AdmobController();
        chartboostController = new ChartboostController();
        unityAdsController = new UnityAdsController();

        PrepareFSAdProviders();
        PrepareVideoAdProviders();
    }

    private void SetPreferredProviders()
    {
        ServerConfig.AdsSettingsDO adsConfig = Singleton<ServerConfig>.Instance.Config.Ads;

        // Weighted draw: with FSAdmobPercent 70 and FSChartboostPercent 30, values 0..69 pick
        // Admob and 70..99 pick Chartboost. Range excludes the upper bound.
        int total = adsConfig.FSAdmobPercent + adsConfig.FSChartboostPercent;
        int rnd = UnityEngine.Random.Range(0, total);
        if (rnd < adsConfig.FSAdmobPercent)
        {
            preferredFSAdProvider = admobController;
        }
        else
        {
            preferredFSAdProvider = chartboostController;
        }

        // Bands run Admob, then Chartboost, then Unity; with 50/30/20 Admob gets 0..49, Chartboost
        // 50..79 and Unity 80..99.
        total = adsConfig.VideoChartboostPercent + adsConfig.VideoUnityPercent + adsConfig.VideoAdmobPercent;
        rnd = UnityEngine.Random.Range(0, total);
        if (rnd >= adsConfig.VideoChartboostPercent + adsConfig.VideoAdmobPercent)
        {
            preferredVideoAdProvider = unityAdsController;
        }
        else if (rnd >= adsConfig.VideoAdmobPercent)
        {
            preferredVideoAdProvider = chartboostController;
        }
        else
        {
            preferredVideoAdProvider = admobController;
        }

        // Unhooks itself so a later config update does not draw again.
        Singleton<ServerConfig>.Instance.OnConfigUpdated -= SetPreferredProviders;
    }

    private void PrepareFSAdProviders()
    {
        fsAdProviders.Add(admobController);
        fsAdProviders.Add(chartboostController);

        // Default until the server config arrives and the draw runs.
        preferredFSAdProvider = admobController;
    }

    private void PrepareVideoAdProviders()
    {
        videoAdProviders.Add(admobController);
        videoAdProviders.Add(unityAdsController);
        videoAdProviders.Add(chartboostController);

        preferredVideoAdProvider = admobController;
    }

    public void CacheFSAd(string levelTitle)
    {
        if (!AdsEnabled || !Singleton<ServerConfig>.Instance.IsLevelWithFS(levelTitle))
        {
            // The level title "test" gets past the ads-enabled and level checks.
            if (levelTitle != "test")
            {
                return;
            }
        }
        foreach (IFSAdsProvider provider in fsAdProviders)
        {
            provider.CacheFSAd(levelTitle);
        }
    }

    public bool ShowFSAd(string levelTitle, Action callback)
    {
        if (!AdsEnabled || !Singleton<ServerConfig>.Instance.IsLevelWithFS(levelTitle))
        {
            if (levelTitle != "test")
            {
                if (callback != null)
                {
                    callback();
                }
                return false;
            }
        }
        // In the editor no ad is shown, and the callback is still run so game flow goes on.
        if (Application.isEditor)
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }

        if (preferredFSAdProvider != null)
        {
            if (preferredFSAdProvider.ShowFSAd(levelTitle, callback))
            {
                return true;
            }
        }

        // Fallback in list order, skipping the provider already tried. The callback runs exactly
        // once on any path that returns false.
        foreach (IFSAdsProvider provider in fsAdProviders)
        {
            if (provider == preferredFSAdProvider)
            {
                continue;
            }
            if (provider.ShowFSAd(levelTitle, callback))
            {
                return true;
            }
        }

        if (callback != null)
        {
            callback();
        }
        return false;
    }

    public void PrepareVideoAd()
    {
        foreach (IVideoAdsProvider provider in videoAdProviders)
        {
            provider.PrepareVideoAd();
        }
    }

    public void ShowVideoAd(Action<bool, bool> callback)
    {

        if (preferredVideoAdProvider != null)
        {
            preferredVideoAdProvider.ShowVideoAd(delegate(bool loaded, bool success) 
            {
                if (loaded)
                {
                    if (callback != null)
                    {
                        callback(loaded, success);
                    }
                }
                else
                {
                    // Only the first non-preferred provider is tried; its result goes straight to
                    // the caller, whether or not it has an ad.
                    foreach (IVideoAdsProvider provider in videoAdProviders)
                    {
                        if (provider == preferredVideoAdProvider)
                        {
                            continue;
                        }
                        provider.ShowVideoAd(delegate (bool loaded1, bool success1)
                        {
                            if (callback != null)
                            {
                                callback(loaded1, success1);
                            }
                        });
                        return;
                    }


                    if (callback != null)
                    {
                        callback(false, false);
                    }
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback(false, false);
            }
        } 
    }
}
