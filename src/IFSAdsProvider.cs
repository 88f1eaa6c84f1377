/// <summary>
/// Full-screen ad contract; each call takes a level title, and showing also takes a callback.
/// </summary>
public interface IFSAdsProvider
{
    bool ShowFSAd(string levelTitle, System.Action callback);

    void CacheFSAd(string levelTitle);
}
