/*
 * Drives one reward marker on the daily-goal bar through three states: hidden (SetDisabled),
 * locked with the chest and target level shown (SetNotReached), and claimed with only the mark
 * shown (SetReceived). UnlockAnimation tweens the change from locked to claimed and ends by
 * calling SetReceived itself. CancelAnimations stops every tween it recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyGoalPrize : MonoBehaviour
{
    public Image prizeChest;
    public Image prizeMark;
    public Text prizeLevelText;
    public GameObject chestOpenAnimation;
    private int levelToReach;

    /// <summary>
    /// Unique ids of the tweens started by UnlockAnimation. Ids from repeated calls pile up until
    /// CancelAnimations clears them.
    /// </summary>
    private List<int> leanTweenAnimationsToCancel = new List<int>();

    public RectTransform RectTransform
    {
        get { return gameObject.GetComponent<RectTransform>(); }
    }

    public int LevelsToReach
    {
        get { return levelToReach; }
        set
        {
            levelToReach = value;
            prizeLevelText.text = $"⋅ {value}".ArabicFix();
        }
    }

    public void SetDisabled()
    {
        gameObject.SetActive(false);
    }

    public void SetNotReached()
    {
        gameObject.SetActive(true);
        prizeChest.gameObject.SetActive(true);
        prizeMark.gameObject.SetActive(false);
        prizeLevelText.gameObject.SetActive(true);
        if (chestOpenAnimation != null)
        {
            chestOpenAnimation.SetActive(false);
        }
    }

    public void SetReceived()
    {
        gameObject.SetActive(true);
        prizeChest.gameObject.SetActive(false);
        prizeMark.gameObject.SetActive(true);
        prizeLevelText.gameObject.SetActive(false);
        if (chestOpenAnimation != null)
        {
            chestOpenAnimation.SetActive(false);
        }
    }

    public void UnlockAnimation(Action onCompleted)
    {
        AudioController.Instance.PlaySound(SoundType.HintMatch3);
        prizeMark.gameObject.SetActive(true);
        prizeChest.gameObject.SetActive(false);
        if (chestOpenAnimation != null)
        {
            chestOpenAnimation.SetActive(true);
        }
        // The mark starts at triple size and fully transparent, so the two 0.3 s tweens shrink it
        // to normal size while fading it in.
        prizeMark.transform.localScale = new Vector3(3, 3, 1);
        prizeMark.color = new Color(1, 1, 1, 0);
        leanTweenAnimationsToCancel.Add(LeanTween.scale(prizeMark.gameObject, Vector3.one, 0.3f).uniqueId);
        // Only the alpha tween's completion finishes the unlock: it shakes the panel, switches to
        // the claimed state, then calls onCompleted if one was given.
        leanTweenAnimationsToCancel.Add(LeanTween
            .alpha(prizeMark.gameObject.GetComponent<RectTransform>(), 1f, 0.3f)
            .setOnComplete(() =>
            {
                DailyGoalPanel.Instance.PanelShake();
                SetReceived();
                if (onCompleted != null)
                {
                    onCompleted();
                }
            }).uniqueId);
    }

    public void CancelAnimations()
    {
        foreach (var id in leanTweenAnimationsToCancel)
        {
            LeanTween.cancel(id);
        }

        // Clearing keeps later calls from cancelling ids that now belong to finished or reused
        // tweens.
        leanTweenAnimationsToCancel.Clear();
    }
}
