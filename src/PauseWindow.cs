/*
 * Pause popup for a level. On enable it sets the title, either a per-level bonus text or the
 * numbered pause title, and subscribes OnContinueButtonClick to the window manager's pause-close
 * event. On disable every listener on that event is removed. Restart and exit go through the lives
 * panel once a move has been made, and act directly otherwise.
 */
using UnityEngine.UI;
using UnityEngine;

public class PauseWindow : PopupBase {

    [SerializeField]
    private Text _titleText;

    public void Show()
    {
        Appear();
    }


    public void OnEnable()
    {
        if(GameStateManager.Instance.isBonusEpisode)
        {
            // Bonus titles are keyed by level index; level 2 reads bonus_Title2.
            string keyText = "bonus_Title" + GameManager.Instance.LevelIndex;
            _titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(keyText);
        }
        else
        {
            // The shown number is GetFakeIndex plus one, so index 0 displays as 1.
            _titleText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("pause_Title"), LevelsStorage.Instance.GetFakeIndex() + 1);
        }

        WindowManager.Instance.OnPauseWindowClose.AddListener(OnContinueButtonClick);
    }

    public void OnDisable()
    {
        // This clears every subscriber on the event, not only the one added in OnEnable.
        WindowManager.Instance.OnPauseWindowClose.RemoveAllListeners();
    }

    public void OnRestartButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        Disappear(() =>
        {   
            if(GameManager.Instance.MadeMove)
            {
                GameWindow.Instance.ShowLivesPanel(LivesAwayPanel.Stat.RESTART);
            }
            else
            {
                GameWindow.Instance.RestartGame();
            }
        });
    }

    public void OnContinueButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        Disappear();

        GameWindow.Instance.ContinueGame(false);
    }

    public void OnExitLevelButtonClick()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);

        if (GameManager.Instance.MadeMove)
        {
            Disappear(() => GameWindow.Instance.ShowLivesPanel(LivesAwayPanel.Stat.EXIT));
        }
        else
        {
            // With no move made, the level is left at once without first hiding the popup.
            GameWindow.Instance.ExitGame();
        }
    }
}
