/*
 * Chooses and holds the single store-specific configuration for the app. The first read of
 * Instance builds a subclass based on the build type in BuildTypeSettings. The base constructor
 * fills in common, ads, social and start-value defaults, and the subclass constructor may then
 * overwrite them. Other code reads settings through Instance; for example, PlayerData takes its
 * starting resources from Start.
 */
using UnityEngine;

public class BuildConfigurator {

	/// <summary>
	/// Runs before any subclass constructor body, so the four setting objects already exist when a
	/// subclass such as GooglePlayConfig changes one of their fields.
	/// </summary>
	protected BuildConfigurator() {
		Common = new CommonSettings();
		Ads = new AdsSettings();
		Social = new SocialSettings();
		Start = new StartValues();
	}


	public static BuildConfigurator Instance {
		get {
			// The lock makes concurrent first reads create only one configurator; later reads
			// return the cached one.
			lock (_lock) {
				if (instance == null) {
					instance = createConfigurator();
				}
				return instance;
			}
		}
	}

	public BuildType CurrentBuildType { get; protected set; }

	public virtual string GetBundleId() {
		return string.Empty;
	}

	public CommonSettings Common { get; protected set; }

	public AdsSettings Ads { get; protected set; }

	public SocialSettings Social { get; protected set; }

	public StartValues Start { get; protected set; }

	static BuildConfigurator createConfigurator() {
		var buildType = Singleton<BuildTypeSettings>.Instance.BuildType;
		// Only Amazon keeps its own type; every other value, AppleStore included, is mapped to
		// GooglePlay before the switch.
		if(buildType != BuildType.Amazon)
		{
			buildType = BuildType.GooglePlay;
		}
		switch (buildType) {
		case BuildType.AppleStore:
			return  new AppleStoreConfig();
		case BuildType.Amazon:
			return new AmazonConfig();
		default:
			return new GooglePlayConfig();
		}
	}

	public class CommonSettings
	{
		public bool SynchronizationDisabled = false;

		public string PlatformId = "2";

		public string ServerConfigUrl = "https://config.example/services/projects/gems/data/v1/config/gp/config.json";

		public bool FlurryAnalyticsEnabled = true;

		public bool GoogleAnalyticsEnabled = true;

		public bool FirebaseAnalyticsEnabled = true;

		public string FlurryApiKey = "YOUR_FLURRY_API_KEY";

		public string GoogleAnalyticsApiKey = "YOUR_GOOGLE_ANALYTICS_ID";

		public string ContactMail = " support@studio.example";

		public string RateUri = "market://details?id=com.bravinor.gems";

		public bool ShowRecomendationBanner = true;
	}

	public class AdsSettings
	{
		public bool AdsEnabled = true;

		public string AdmobFSId = "YOUR_ADMOB_INTERSTITIAL_ID";

		public string AdmobRewardedId = "YOUR_ADMOB_REWARDED_ID";

		public string UnityAppId = "YOUR_UNITY_ADS_APP_ID";
	}

	public class SocialSettings
	{
		public bool ShowSocialBlock = true;

		public string FacebookPageLink = "http://facebook.com/example.studio";

		public string FacebookAppLink = "fb://profile/1000000000000000";

		public string TwitterPageLink = "http://twitter.com/example_studio";

		public string TwitterAppLink = "twitter://user?id=1000000000";
	}

	/// <summary>
	/// Defaults for a fresh install; PlayerData uses each one only when its saved value is missing.
	/// </summary>
	public class StartValues
	{
		public int Coins = 200;

		public int Spins = 3;

		public int Reverses = 0;

		public int Hammers = 0;

		public int Magnets = 0;

		public int Shuffles = 0;

		public int ContinueCrystals = 0;
	}

	public enum BuildType
	{
		GooglePlay = 0,
		AppleStore = 1,
		Amazon = 2
	}

	static object _lock = new object();
	private static BuildConfigurator instance;
}
