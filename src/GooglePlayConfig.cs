/// <summary>
/// Google Play configuration: sets its build type, overrides the rate link and reports its bundle
/// id.
/// </summary>
public class  GooglePlayConfig : BuildConfigurator
{
	public const string BundleId = "com.dorrotra.gems.google.free";

	public GooglePlayConfig() : base()
	{
		CurrentBuildType = BuildType.GooglePlay;
		Common.RateUri = "market://details?id=" + BundleId;
	}

	public override string GetBundleId ()
	{
		return BundleId;
	}
}
