using Bravinor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cross-promotion banner; hides itself on Awake unless every condition in CheckBannerAvailable
/// holds.
/// </summary>
public class RecommendationBanner : MonoBehaviour
{
   [SerializeField] private Image bannerImage;
    [SerializeField] private GameObject coverImage;

    private string currentOpenURL;

    private void Awake()
    {
        if(CheckBannerAvailable())
        {
            ShowBanner();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private bool CheckBannerAvailable()
    {
        if(!BuildConfigurator.Instance.Common.ShowRecomendationBanner || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("NOT CONNECTED TO INTERNET");
            return false;
        }

        ServerConfig.RecommendationSettingsDO recommendationConfig = Singleton<ServerConfig>.Instance.Config.Recomendation;
        // The banner stays hidden until Delay seconds have passed since first launch; with the
        // default 86400 that is one day.
        if((Singleton<ConsoleUtils>.Instance.ServerTime - PlayerPrefsUtils.GetDateTime(Singleton<ConsoleUtils>.Instance.firstLaunchDatePrefsKey)).TotalSeconds < recommendationConfig.Delay)
		{
			return false;
		}

        // The banner also needs the sprite already downloaded, the target app not installed and no
        // earlier click on this Id.
        return recommendationConfig != null && recommendationConfig.Enabled && Singleton<ServerConfig>.Instance.recommendSprite != null && !BraviNor.PlatformUtils.Common.IsAppInstalled(recommendationConfig.Id) && !PlayerPrefs.HasKey("RecommendClicked_" + recommendationConfig.Id);
    }

    private void ShowBanner()
    {
        currentOpenURL = Singleton<ServerConfig>.Instance.Config.Recomendation.Link;
        bannerImage.sprite = Singleton<ServerConfig>.Instance.recommendSprite;
        AnimateCoverImage();
    }

    public void OnBannerClick()
    {
        Debug.Log("BINGO");
        Application.OpenURL(currentOpenURL);
        // Remembering the click by Id keeps this banner hidden for good, while a new Id shows
        // again.
        PlayerPrefs.SetInt("RecommendClicked_" + Singleton<ServerConfig>.Instance.Config.Recomendation.Id, 1);
    }

    public void AnimateCoverImage()
    {
        LeanTween.scaleY(coverImage, 0.9f, 3f).setLoopPingPong();
    }
}
