/*
 * Fills and shows a localized About popup, with the app version inserted into the message text,
 * and marks it as the current window. It closes on a close-button press or when WindowManager
 * raises its about-close event, after which the main window becomes current.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SmartLocalization;
using static BraviNor.PlatformUtils;


public class AboutPopup : PopupBase {
	[SerializeField]
	private Text _titleText;
	[SerializeField]
	private Text _messageText;


	public void Show() {
		Appear(null, null, false);

		_titleText.text = LanguageManager.Instance.GetTextValue ("about_Title");
		// The about_Text string is used as a format string, so its {0} placeholder receives the
		// version string.
		_messageText.text = string.Format (LanguageManager.Instance.GetTextValue ("about_Text"), Common.GetAppVersionString());
		WindowManager.Instance.SetCurrentWindow (WindowName.ABOUT_PANEL);
	}
	
	public void OnEnable() {
		WindowManager.Instance.OnAboutWindowClose.AddListener(OnCloseButtonClick);
	}
	
	public void OnDisable() {
		// This clears every listener on the shared event, including any added by other objects.
		WindowManager.Instance.OnAboutWindowClose.RemoveAllListeners();
	}

	public void OnCloseButtonClick() {
		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
		Disappear(null);
		WindowManager.Instance.SetCurrentWindow (WindowName.MAIN_WINDOW);
	}
}
