/*
 * The settings popup. Show syncs the notification and sync toggles from their stored values and
 * marks the settings window current. Toggle handlers write back, and a SyncController event keeps
 * the sync toggle current. It also opens About from the main menu and a contact email prefilled
 * with device and progress details.
 */
using BraviNor;
using UnityEngine;

using UnityEngine.UI;
using System.Text;
using System;
using SmartLocalization;

public class SettingsPopup : PopupBase
{
    [SerializeField]
    private Toggle _notificationToggle;
    [SerializeField]
    private Toggle _synchronizeToggle;
    [SerializeField]
    private Text _titleText;

    public void Show ()
    {
        Appear(null, null, false);

        _titleText.text = LanguageManager.Instance.GetTextValue("setting_Title");

        // Both toggles are optional, so each is null-checked before use.
        if (_notificationToggle)
        {
            _notificationToggle.isOn = PlayerData.Instance.IsNotificationsEnabled;
        }
        if (_synchronizeToggle)
        {
            _synchronizeToggle.isOn = Singleton<SyncController>.Instance.IsSyncEnabled;
        }
        WindowManager.Instance.SetCurrentWindow(WindowName.SETTINGS_WINDOW);
    }

    public void OnEnable()
    {
        WindowManager.Instance.OnSettingsWindowClose.AddListener(OnCloseButtonClick);
        // Subscribing on enable and unsubscribing on disable keeps the handler from running while
        // the popup is hidden.
        Singleton<SyncController>.Instance.OnSyncStateChanged += UpdateSynchronizeToggle;
    }

    public void OnCloseButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Disappear(null);
        WindowManager.Instance.SetCurrentWindow(WindowName.MAIN_WINDOW);
    }

    public void OnDisable()
    {
        // This removes every listener on the close event, not only this popup's.
        WindowManager.Instance.OnSettingsWindowClose.RemoveAllListeners();
        Singleton<SyncController>.Instance.OnSyncStateChanged -= UpdateSynchronizeToggle;
    }

    public void OnNotificationToggleClick(bool state)
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // The handler reads the toggle's isOn rather than its state argument.
        PlayerData.Instance.IsNotificationsEnabled = _notificationToggle.isOn;
    }

    public void OnSyncToggleClick(bool state)
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Singleton<SyncController>.Instance.IsSyncEnabled = _synchronizeToggle.isOn;
    }

    /// <summary>
    /// Keeps the toggle in line when the sync setting changes from elsewhere.
    /// </summary>
    private void UpdateSynchronizeToggle()
    {
        if (_synchronizeToggle)
        {
            _synchronizeToggle.isOn = Singleton<SyncController>.Instance.IsSyncEnabled;
        }
    }

    public void OnAboutButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        // MainMenu.OpenAbout is handed to Disappear, so the About popup is opened through the
        // closing of this one rather than directly.
        Disappear(Singleton<MainMenu>.Instance.OpenAbout);
        WindowManager.Instance.SetCurrentWindow(WindowName.MAIN_WINDOW);
    }

    public void OnContactWithUsButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        string subject = LanguageManager.Instance.GetTextValue("mail_subject");

        // The body is the localized text and two blank lines, then Version, Device, Locale and OS
        // lines. It ends with a Status line of last completed level, coin count and purchase
        // count, for example "Status: 42,1500,0".
        StringBuilder builder = new StringBuilder();
        builder.AppendLine(LanguageManager.Instance.GetTextValue("email_Text"));
        builder.AppendLine();
        builder.AppendLine();
        builder.Append("Version: ");
        builder.AppendLine(BraviNor.PlatformUtils.Common.GetAppVersionString());
        builder.Append("Device: ");
        builder.AppendLine(BraviNor.PlatformUtils.Common.GetDeviceFullName());
        builder.Append("Locale: ");
        builder.AppendLine(BraviNor.PlatformUtils.Common.GetDeviceLocale());
        builder.Append("OS: ");
        builder.AppendLine(BraviNor.PlatformUtils.Common.GetDeviceOSVersion());
        builder.Append("Status: ");
        builder.Append(LevelsStorage.Instance.GetLastCompletedLevel());
        builder.Append(",");
        builder.Append(PlayerData.Instance.CoinsCount);
        builder.Append(",");
        builder.AppendLine(PlayerPrefs.GetInt("PurchasesCount", 0).ToString());

        BraviNor.PlatformUtils.Common.OpenMailClient(BuildConfigurator.Instance.Common.ContactMail, subject, builder.ToString());
    }
}
