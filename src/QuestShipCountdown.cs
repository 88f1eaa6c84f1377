/*
 * Counts down the quest ship event on a label, either bare on a map piece or with a localized
 * prefix elsewhere. OnEnable decides whether there is anything to show, and Close hides the label
 * and, when time has run out, leaves the screen or refreshes the map piece.
 */
using System;
using System.Collections;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class QuestShipCountdown : MonoBehaviour
{
    [SerializeField] private MapPiece MapPiece;
    [SerializeField] private Text TextToSet;

    private Coroutine timerCoroutine;

    /// <summary>
    /// Checks in order: no timer or inactive event, no map piece outside a quest ship episode, and
    /// a completed episode each hide the label quietly, while expired time hides it and also
    /// triggers the exit handling.
    /// </summary>
    public void OnEnable()
    {
        if (Singleton<EventsController>.Instance.QuestShipNoUseTimer || !Singleton<EventsController>.Instance.QuestShipActive)
        {
            Close();
            return;
        }

        if (this.MapPiece == null && !LevelsWindow.Instance.IsQuestShipEpisode())
        {
            Close();
            return;
        }

        if (LevelsStorage.Instance.FindQuestShipEpisode().IsCompleted)
        {
            Close();
            return;
        }
        
        var questShipTimeNotOver = Singleton<EventsController>.Instance.QuestShipTimeNotOver;
        if (!questShipTimeNotOver)
        {
            Close(true);
            return;
        }

        timerCoroutine = StartCoroutine(UpdateTimer());
    }

    /// <summary>
    /// Refreshes every 0.25s while enabled; with a map piece the bare time is shown, otherwise
    /// "util_CloseIn" is prepended.
    /// </summary>
    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            var secondsLeft = Singleton<EventsController>.Instance.QuestShipTimer;
            if (secondsLeft <= 0)
            {
                Close(true);
                yield return null;
            }

            var timeLeft = TimeSpan.FromSeconds(secondsLeft);
            if (this.TextToSet != null)
            {
				if (this.MapPiece != null)
				{
					TextToSet.text = TimeFormatter.GetFormattedTime(timeLeft);
				}
				else
				{
					TextToSet.text = TextExtensions.ArabicFix(StringExtensions.Localize("util_CloseIn")) + TimeFormatter.GetFormattedTime(timeLeft);
				}
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// When exit is set, the Levels scene returns to the map window, and on the Map scene an
    /// attached map piece checks for utilization and updates its state.
    /// </summary>
    private void Close(bool exit = false)
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }

        timerCoroutine = null;

        if (this.gameObject != null)
        {
            this.gameObject.SetActive(false);
        }

        if (exit)
        {
            if (Singleton<WindowManager>.Instance.CurrentScene == SceneType.Levels)
            {
                LevelsWindow.Instance.OpenMapWindow();
            }
            else
            {
                if (Singleton<WindowManager>.Instance.CurrentScene == SceneType.Map && this.MapPiece != null)
                {
                    this.MapPiece.CheckForUtilize();
                    this.MapPiece.UpdateState();
                }
            }
        }
    }
}
