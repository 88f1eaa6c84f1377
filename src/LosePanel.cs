/*
 * Shows the level-failed popup, which takes a life and records a fail for the level as soon as it
 * appears. Restart replays the level while lives remain. With no lives left, Restart behaves like
 * Exit: it loads the Map scene for bonus or totem episodes and the Levels scene for the rest,
 * after setting liveBuyShow when no lives are left.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LosePanel : PopupBase {
    [SerializeField] private Text _infoText;
    private int _failedTextCount=3;
    private List<string> _failedText = new List<string>();

    public void Show() {
        // The three localized messages failed_string_0 to failed_string_2 are loaded once and
        // cached. Random.Range with int bounds excludes the upper bound, so the index is 0, 1 or
        // 2.
        if (_failedText.Count == 0) {
            for (int i = 0; i < _failedTextCount; i++) {
                _failedText.Add(LanguageManager.Instance.GetTextValue("failed_string_" + i));
            }
        }
        _infoText.text = _failedText[Random.Range(0,_failedTextCount)];
        AudioController.Instance.PlaySound(SoundType.LifeGone);
        Appear(null, ()=> {
            Resizer.Instance.DiminishChips();
        }, true);
        WindowManager.Instance.SetCurrentWindow(WindowName.LOSE_PANEL);
        // This runs on every Show, after the popup has started to appear.
        LivesController.Instance.ReduceLives();
        PlayerData.Instance.IncreaseLevelFails(GameManager.Instance.LevelId);
    }


    public void OnEnable() {
        WindowManager.Instance.OnLosePanelClose.AddListener(OnExitLevelButtonClick);
    }

    public void OnDisable() {
        WindowManager.Instance.OnLosePanelClose.RemoveAllListeners();
    }

    public void OnRestartButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        // This count is read after Show already took a life. When none are left, liveBuyShow is
        // set before the scene load.
        if(LivesController.Instance.LivesCount>0)
        {
            Disappear(() => {
                GameManager.Instance.ResetLevel();
                GameManager.Instance.Restart();
            });
        }
        else
        {
            GameStateManager.Instance.liveBuyShow = true;
            if (GameStateManager.Instance.isBonusEpisode || GameStateManager.Instance.isTotemEpisode) {
                WindowManager.Instance.LoadSceneWithFade("Map");
            }
            else {
                WindowManager.Instance.LoadSceneWithFade("Levels");
            }
        }
    }

    public void OnExitLevelButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        // True only when no lives remain.
        GameStateManager.Instance.liveBuyShow = LivesController.Instance.LivesCount < 1;
        if (GameStateManager.Instance.isBonusEpisode ||GameStateManager.Instance.isTotemEpisode) {
            WindowManager.Instance.LoadSceneWithFade("Map");
        }
        else {
            WindowManager.Instance.LoadSceneWithFade("Levels");
        }
    }
}
