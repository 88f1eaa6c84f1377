/*
 * Shows Unity rewarded video ads, initializing the SDK in the constructor if needed. The callback
 * reports (shown, completed): Failed or not ready gives (false, false), Skipped gives (true,
 * false), and Finished gives (true, true). Music is paused around the ad.
 */
using UnityEngine.Advertisements;
using System;

public class UnityAdsController : IVideoAdsProvider {
	public UnityAdsController() {
		if (Advertisement.isSupported && !Advertisement.isInitialized) {
			Advertisement.Initialize(BuildConfigurator.Instance.Ads.UnityAppId);
		}
	}

	public void PrepareVideoAd() {
	}

	public void ShowVideoAd(Action<bool, bool> callback) {
		// When no ad is ready, the callback runs at once and the music is never paused.
		if (!Advertisement.IsReady()) {
			if (callback != null) {
				callback (false, false);
			}
			return;
		}
		
		ShowOptions showOptions = new ShowOptions();
		showOptions.resultCallback = result => {
			// Music resumes whatever the outcome, matching the pause before Show.
			Singleton<AudioController>.Instance.ResumeMusic();

			switch (result) {
			case ShowResult.Failed:
				if (callback != null) {
					callback (false, false);
				}
				break;
			case ShowResult.Skipped:
				if (callback != null) {
					callback (true, false);
				}
				break;
			case ShowResult.Finished:
				if (callback != null) {
					callback (true, true);
				}
				break;
			}
		};

		Singleton<AudioController>.Instance.PauseMusic();

		Advertisement.Show(null, showOptions);
	}
}
