/*
 * Shared message dialog built on PopupBase: Popup shows OK and Cancel, PopupInfo and
 * PopupInfoTimer show only OK, and PopupWait shows no buttons. Each entry point fills the texts,
 * stores the OK and cancel actions, then calls Appear. Pressing OK, pressing Cancel or the window
 * manager's close event all lead to ClosePopup, which starts the hide animation and runs at most
 * one stored action. Appear returns early while the object is active, so calling a Popup method on
 * a visible dialog swaps its texts and actions without replaying the animation.
 */
using System;
using System.Collections;
using Bravinor;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PopUp : PopupBase
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text messageText;

    [SerializeField]
    private Button OkButton;

    [SerializeField]
    private Text OkText;

    [SerializeField]
    private Button CancelButton;

    [SerializeField]
    private Text CancelText;

    /// <summary>
    /// Callbacks for the current showing. Each Popup method overwrites both, and ClosePopup clears
    /// them before running one.
    /// </summary>
    public Action OnOK;
    public Action OnCancel;

    private WindowName previousWindow;

    /// <summary>
    /// Runs when AnimAppear activates the object. PopupBase.Appear has already recorded the
    /// previous window by then, so Disappear can restore it.
    /// </summary>
    public void OnEnable()
    {
        WindowManager.Instance.SetCurrentWindow(WindowName.MESSAGE_POPUP);
        WindowManager.Instance.OnMessagePopupClose.AddListener(Close);
    }

    public void OnDisable()
    {
        // Removes every listener on the event, not only Close.
        WindowManager.Instance.OnMessagePopupClose.RemoveAllListeners();
    }

    public void Popup(string message, string title, Action okAction = null, Action cancelAction = null, string ok_text = null, string cancel_text = null)
    {
        // A null label falls back to the localized default, while an empty string is kept as
        // given.
        if (ok_text == null)
        {
            OkText.text = LanguageManager.Instance.GetTextValue("util_ok");
        }
        else
        {
            OkText.text = ok_text;
        }

        if (cancel_text == null)
        {
            CancelText.text = LanguageManager.Instance.GetTextValue("util_cancel");
        }
        else
        {
            CancelText.text = cancel_text;
        }

        CancelButton.gameObject.SetActive(true);
        OkButton.gameObject.SetActive(true);
        messageText.text = message;
        titleText.text = title;
        OnOK = okAction;
        OnCancel = cancelAction;

        Appear();
    }

    /// <summary>
    /// One-button info box. A cancel action set by an earlier Popup call is dropped.
    /// </summary>
    public void PopupInfo(string message, string title, Action okAction = null, string ok_text = null, bool showGirl = false, bool silent = false)
    {
        if (ok_text == null)
        {
            OkText.text = LanguageManager.Instance.GetTextValue("util_ok");
        }
        else
        {
            OkText.text = ok_text;
        }

        CancelButton.gameObject.SetActive(false);
        OkButton.gameObject.SetActive(true);
        girls.gameObject.SetActive(showGirl);
        
        messageText.text = message;
        titleText.text = title;
        OnOK = okAction;
        OnCancel = null;

        // Passing silent skips the popup sound in PopupBase.AnimAppear.
        Appear(null, null, silent);
    }

    /// <summary>
    /// With both buttons hidden, only a Close call, such as one from the window manager's close
    /// event, hides this dialog.
    /// </summary>
    public void PopupWait()
    {
        CancelButton.gameObject.SetActive(false);
        OkButton.gameObject.SetActive(false);
        messageText.text = LanguageManager.Instance.GetTextValue("util_pleaseWait");
        titleText.text = LanguageManager.Instance.GetTextValue("util_pleaseWait");
        OnOK = null;
        OnCancel = null;

        Appear();
    }

    private void CloseOK()
    {
        ClosePopup(true);
    }

    public void OkPress() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        CloseOK();
    }

    public void CancelPress() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
        Close();
    }

    public void Close()
    {
        ClosePopup(false);
    }

    private void ClosePopup(bool isOk)
    {
        Disappear();
        // The actions are copied and cleared before either runs, so an action that shows this
        // dialog again keeps the actions it sets. The action runs at once, while the hide
        // animation is still playing.
        var okAction = OnOK;
        var cancelAction = OnCancel;
        OnOK = null;
        OnCancel = null;

        // If OK was pressed but no OK action is set, the cancel action runs instead when there is
        // one.
        if (isOk && okAction != null)
        {
            okAction();
        }
        else if(cancelAction != null)
        {
            cancelAction();
        }
    }

    public void PopupInfoTimer(string message, string title, TimeSpan timeLeft, Action okAction = null, string ok_text = null, bool showGirl = false)
    {
        if (ok_text == null)
        {
            OkText.text = LanguageManager.Instance.GetTextValue("util_ok");
        }
        else
        {
            OkText.text = ok_text;
        }

        CancelButton.gameObject.SetActive(false);
        OkButton.gameObject.SetActive(true);
        girls.gameObject.SetActive(showGirl);
        messageText.text = message;
        titleText.text = title;
        OnOK = okAction;
        OnCancel = null;
        // The coroutine is started from the activation callback because Unity cannot start a
        // coroutine on an inactive object. It stops when Disappear deactivates the object.
        Appear(() => StartCoroutine(UpdateTimeLeft(message, timeLeft)));
    }

    /// <summary>
    /// Counts down in 0.1 second steps and appends the formatted remainder to the fixed message
    /// prefix. For example, 5 s shows as 4.9 s after the first step.
    /// </summary>
    private IEnumerator UpdateTimeLeft(string message, TimeSpan timeLeftInitial)
    {
        var timeLeft = timeLeftInitial;
        var timeDelta = TimeSpan.FromSeconds(0.1f);

        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            timeLeft -= timeDelta;
            messageText.text = message + TimeFormatter.GetFormattedTime(timeLeft);
        }
    }
}
