/// <summary>
/// Configures the Amazon store build: build type, platform id, remote config address, analytics and
/// ad keys, and the store rating link prefix, and turns synchronization off. GetBundleId returns
/// this build's bundle id.
/// </summary>
public class AmazonConfig : BuildConfigurator
{
    public const string BundleId = "com.dorrotra.gems.amazon.free";

    public AmazonConfig()
    {
        CurrentBuildType = BuildType.Amazon;
        Common.PlatformId = "3";
        Common.ServerConfigUrl = "https://config.example/services/projects/gems/data/v1/config/amazon/config.json";
        Common.FlurryApiKey = "YOUR_FLURRY_API_KEY";
        Common.GoogleAnalyticsApiKey = "YOUR_GOOGLE_ANALYTICS_ID";
        Common.RateUri = "amzn://apps/android?asin=";
        Common.SynchronizationDisabled = true;
        Ads.AdmobFSId = "YOUR_ADMOB_INTERSTITIAL_ID";
        Ads.AdmobRewardedId = "YOUR_ADMOB_REWARDED_ID";
    }

    public override string GetBundleId()
    {
        return BundleId;
    }
}
