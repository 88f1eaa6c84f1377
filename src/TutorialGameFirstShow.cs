/*
 * Guides the first level by dimming the board and highlighting chips of one type at a time. Every
 * finished chip move reruns NextStep, which counts the current type's chips in the tray and lets
 * the step method decide whether to advance. The sequence asks for three CHIP_3, then one CHIP_8,
 * one CHIP_11, and three CHIP_8. Once that last set leaves the tray, the second image shows,
 * tutorStep reaches 5, and the next clear records completion and hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGameFirstShow : TutorialBase
{
    [SerializeField]
    private Image _girl1Image;
    [SerializeField]
    private GameObject _girl2;

    private IDictionary<int,ChipBehavior> _chips;

    public ChipType _chipType;

    private int _chipCount;
    private int _chipStartCount;

    protected override void ClearAll()
    {
        base.ClearAll();

        if (tutorStep >= 5)
        {
            LeanTween.delayedCall(0.3f, Hide);
            PlayerPrefs.SetInt("TutorialType" + type, 1);
            Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("HowToPlay");
        }
    }

    private void OnEnable()
    {
        _chips = GameManager.Instance.GetChips;
        tutorStep = 0;
        animStep = 0;
        _girl1Image.enabled = true;
        _girl2.SetActive(false);
        GameManager.Instance.OnChipClick += OnChipClick;
        GameManager.Instance.OnChipEndMove += NextStep;
        LeanTween.delayedCall(0.2f, () => NextStep());
    }

    private void OnDisable()
    {
        GameManager.Instance.OnChipClick -= OnChipClick;
        GameManager.Instance.OnChipEndMove -= NextStep;
    }

    /// <summary>
    /// A click closes any open clip through ClearAll, then refreshes the highlights while the
    /// sequence is still running.
    /// </summary>
    private void OnChipClick(ChipBehavior chp)
    {
        ClearAll();
        if (tutorStep < 5)
        {
            RedrawChips();
        }
    }

    public void ClearChips()
    {
        foreach (var _chip in _chips)
        {
            _chip.Value.SetDarkColor(false);
        }
    }

    /// <summary>
    /// Every chip becomes non-interactive and chips on the board are dimmed. Then the first
    /// _chipStartCount chips of _chipType, in dictionary order, are undimmed, and those still on
    /// the board and not moving glow. At step 0 this lights three CHIP_3 chips.
    /// </summary>
    public void RedrawChips()
    {
        int _activeChipsCount = 0;
        
        foreach (var _chip in _chips)
        {
            _chip.Value.SetInteractable(false);
            if (!_chip.Value.InsideTray)
            {
                _chip.Value.SetDarkColor(true);
            }
        }

        foreach (var _chip in _chips)
        {
            if (_chip.Value.Chip.Type == _chipType && _activeChipsCount < _chipStartCount)
            {
                _chip.Value.SetDarkColor(false);
                _chip.Value.SetEffectState(!_chip.Value.InsideTray && !_chip.Value.MovingByClick);
                _activeChipsCount++;
            }
        }
    }

    /// <summary>
    /// tutorStep changes only here, so each step method advances at most one stage per call.
    /// </summary>
    private void SetTutorStep(ChipType _type, int _count)
    {
        _chipType = _type;
        _chipStartCount = _count;
        tutorStep++;
    }

    private void NextStep(ChipBehavior chp)
    {
        NextStep();
    }

    protected override void NextStep()
    {
        // Counted for the type set by the previous step, before the step method can change it.
        var _count = 0;

        foreach (var _chip in _chips)
        {
            if (_chip.Value.Chip.Type == _chipType && _chip.Value.InsideTray)
            {
                _count++;
            }
        }

        switch (tutorStep)
        {
            case 0:
                Step_0();
                break;
            case 1:
                Step_1(_count);
                break;
            case 2:
                Step_2();
                break;
            case 3:
                Step_3();
                break;
            case 4:
                Step_4(_count);
                break;
        }
    }

    private void Step_0()
    {
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
        PlayAnim();
        SetTutorStep(ChipType.CHIP_3, 3);
        ClearChips();
        RedrawChips();
    }

    private void Step_1(int _count)
    {
        if (_chipType == ChipType.CHIP_3)
        {
            _chipCount--;

            // Advances only when no CHIP_3 remains in the tray after a move.
            if (_count == 0)
            {
                Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
                PlayAnim();

                SetTutorStep(ChipType.CHIP_8, 1);
            }

            ClearChips();
            RedrawChips();
        }
    }

    private void Step_2()
    {
        // Any finished move while CHIP_8 is current advances the step, without checking the count.
        if (_chipType == ChipType.CHIP_8)
        {
            SetTutorStep(ChipType.CHIP_11, 1);
            ClearChips();
            RedrawChips();
        }
    }

    private void Step_3()
    {
        if (_chipType == ChipType.CHIP_11)
        {
            SetTutorStep(ChipType.CHIP_8, 3);
            ClearChips();
            RedrawChips();
        }
    }

    private void Step_4(int _count)
    {
        if (_chipType == ChipType.CHIP_8)
        {
            _chipCount--;
            ClearChips();

            // When the last CHIP_8 leaves the tray, the dimming stays cleared and the second image
            // replaces the first; otherwise the highlights are redrawn.
            if (_count == 0)
            {
                _girl1Image.enabled = false;
                _girl2.SetActive(true);

                Singleton<AudioController>.Instance.PlaySound(SoundType.Popup, false);
                PlayAnim();

                SetTutorStep(ChipType.CHIP_11, 3);
            }
            else
            {
                RedrawChips();
            }
        }
    }
}
