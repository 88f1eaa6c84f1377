/*
 * Asks the player to confirm leaving or restarting a level at the cost of a life. Show records
 * which action, RESTART or EXIT, opened the popup. Confirming takes a life, records a fail for the
 * current level and then runs that action. Cancelling hides the popup and resumes the game.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LivesAwayPanel : PopupBase {

    public enum Stat {
        RESTART,
        EXIT
    }

    public static LivesAwayPanel Instance;

    [SerializeField]
    private Text _textTitle;
    [SerializeField]
    private Text _textInfo;
    [SerializeField]
    private Text _textCancel;
    [SerializeField]
    private Text _textConfirm;

    private Stat _stat;

    /// <summary>
    /// The localized texts are set once here. Instance is assigned last, so it refers to the panel
    /// that woke most recently.
    /// </summary>
    public void Awake() {
        _textTitle.text = LanguageManager.Instance.GetTextValue("livesfailed_Title");
        _textInfo.text = LanguageManager.Instance.GetTextValue("livesfailed_Info");
        _textCancel.text = LanguageManager.Instance.GetTextValue("livesfailed_Cancel");
        _textConfirm.text = LanguageManager.Instance.GetTextValue("livesfailed_Confirm");
        Instance = this;
    }

    public void Show(Stat stat)
    {
        _stat = stat;
        Appear();

        WindowManager.Instance.SetCurrentWindow(WindowName.LIVES_AWAY_PANEL);
    }

    public void OnEnable() {
        WindowManager.Instance.OnLivesAwayPanelClose.AddListener(this.OnCloseButtonClick);
    }

    public void OnDisable() {
        WindowManager.Instance.OnLivesAwayPanelClose.RemoveAllListeners();
    }

    public void OnCloseButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        Disappear();
        GameWindow.Instance.ContinueGame();
    }

    public void OnConfirmButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        LivesController.Instance.ReduceLives();
        PlayerData.Instance.IncreaseLevelFails(GameManager.Instance.LevelId);

        // The life and the fail are already recorded before either action runs.
        switch (_stat)
        {
            case Stat.RESTART:
                Restart();
        break;
            case Stat.EXIT:
                GameWindow.Instance.ExitGame();
                break;
        }
    }

    /// <summary>
    /// The panel hides only when RestartGame returns true; otherwise it stays open, with the life
    /// already taken.
    /// </summary>
    private void Restart(){
        if(GameWindow.Instance.RestartGame()){
            Disappear();
        }
    }
}
