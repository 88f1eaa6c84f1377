/// <summary>
/// Rewarded video contract; showing an ad reports back through a callback with two bool flags.
/// </summary>
public interface IVideoAdsProvider
{
    void PrepareVideoAd();
    void ShowVideoAd(System.Action<bool, bool> callback);
    
}
