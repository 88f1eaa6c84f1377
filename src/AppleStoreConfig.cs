/// <summary>
/// Configures the App Store build: build type, platform id, remote config address, analytics and ad
/// keys including a Unity Ads id, and the store rating link; synchronization is not changed here.
/// GetBundleId returns this build's bundle id.
/// </summary>
public class AppleStoreConfig : BuildConfigurator
{
    public const string BundleId = "com.bravinor.gems";

    public AppleStoreConfig()
    {
        CurrentBuildType = BuildType.AppleStore;
        Common.PlatformId = "1";
        Common.ServerConfigUrl = "https://config.example/services/projects/gems/data/v1/config/ios/config.json";
        Common.FlurryApiKey = "YOUR_FLURRY_API_KEY";
        Common.GoogleAnalyticsApiKey = "YOUR_GOOGLE_ANALYTICS_ID";
        Common.RateUri = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
        Ads.AdmobFSId = "YOUR_ADMOB_INTERSTITIAL_ID";
        Ads.AdmobRewardedId = "YOUR_ADMOB_REWARDED_ID";
        Ads.UnityAppId = "YOUR_UNITY_ADS_GAME_ID";
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
