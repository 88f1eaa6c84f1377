/*
 * Walks the player through matching chips, one chip type and quantity at a time. Each finished
 * chip move calls NextStep, which counts chips of the current type in the tray and runs the step
 * for tutorStep. SetTutorStep then switches the target and advances the counter. The order is
 * three CHIP_3, then CHIP_8 and CHIP_11 alternating with 1, 1, 2, 2, 3 and 3 chips. Once no
 * CHIP_11 is counted in the tray, the second girl appears. Chip clicks close the open clip and
 * redraw the highlights; at tutorStep 8 the next click finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGameHowToPlay : TutorialCoreGame 
{
	[SerializeField]
	private Image _girl1Image;
	[SerializeField]
	private GameObject _girl2;

	private IDictionary<int, ChipBehavior> _chips;
	public ChipType _chipType;
	private int _chipStartCount;

	protected override void ClearAll()
	{
		base.ClearAll();
		
		if (tutorStep >= 8)
			FinishTutorial();		
	}

	void OnEnable()
	{
		_chips = GameManager.Instance.GetChips;

		tutorStep = 0;
		animStep = 0;
		_girl1Image.enabled = true;
		_girl2.SetActive(false);
		GameManager.Instance.OnChipClick += OnChipClick;
		GameManager.Instance.OnChipEndMove += NextStep;
		LeanTween.delayedCall(0.2f, NextStep);
	}

	void OnDisable() 
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.OnChipClick -= OnChipClick;
			GameManager.Instance.OnChipEndMove -= NextStep;
		}
	}

	private void OnChipClick(ChipBehavior chp)
	{
		ClearAll();

		if (tutorStep < 8)
			RedrawChips();
	}

	public void ClearChips()
	{
		foreach (KeyValuePair<int, ChipBehavior> pair in _chips) 
		{
			pair.Value.SetDarkColor(false);
		}
	}

	/// <summary>
	/// Blocks every chip and darkens those outside the tray. It then lights the first
	/// _chipStartCount chips of the target type in dictionary order, adding the effect to those
	/// that are neither in the tray nor moving.
	/// </summary>
	public void RedrawChips()
    {
       int i = 0;

       foreach (KeyValuePair<int, ChipBehavior> pair in _chips)
       {
            pair.Value.SetInteractable(false);
            if (!pair.Value.InsideTray)
                pair.Value.SetDarkColor(true);
       }

       foreach (KeyValuePair<int, ChipBehavior> pair in _chips)
       {
            if (pair.Value.Chip.Type == _chipType && i < _chipStartCount)
            {
                pair.Value.SetDarkColor(false);
				pair.Value.SetEffectState(!pair.Value.InsideTray && !pair.Value.MovingByClick);
                i++;
            }
       }			

    }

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
		int count = 0;
		
		foreach (KeyValuePair<int, ChipBehavior> pair in _chips) 
		{
			if (pair.Value.Chip.Type == _chipType && pair.Value.InsideTray)
			{
				count++;
			}
		}
		
		switch (tutorStep) 
		{
			case 0:
				Step_0();
				break;
			case 1:
				Step_1(count);
				break;
			case 2:
				Step_2();
				break;		
			case 3:
				Step_3();
				break;			
			case 4:
				Step_4();
				break;			
			case 5:
				Step_5();
				break;			
			case 6:
				Step_6();
				break;			
			case 7:
				Step_7(count);
				break;					
		}
	}

	private void Step_0()
	{
		Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
		PlayAnim();
		SetTutorStep(ChipType.CHIP_3, 3);
		ClearChips();
		RedrawChips();
	}

	/// <summary>
	/// Advances only when no CHIP_3 remains in the tray; otherwise it just redraws.
	/// </summary>
	private void Step_1(int _count)
	{
		if (_chipType == ChipType.CHIP_3)
		{	
			if (_count == 0)
			{
				Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
				PlayAnim();
				SetTutorStep(ChipType.CHIP_8, 1);
			}
			ClearChips();
			RedrawChips();
		}
	}

	private void Step_2()
	{
		// The type check keeps each step tied to the target set by the step before it; for
		// example, Step_2 after (CHIP_8, 1) sets (CHIP_11, 1).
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
			SetTutorStep(ChipType.CHIP_8, 2);

			ClearChips();
			RedrawChips();
		}
	}

	private void Step_4()
	{
		if (_chipType == ChipType.CHIP_8)
		{
			SetTutorStep(ChipType.CHIP_11, 2);
			ClearChips();
			RedrawChips();
		}
	}

	private void Step_5()
	{
		if (_chipType == ChipType.CHIP_11)
		{	
			SetTutorStep(ChipType.CHIP_8, 3);
			ClearChips();
			RedrawChips();
		}
	}

	private void Step_6()
	{
		if (_chipType == ChipType.CHIP_8)
		{
			SetTutorStep(ChipType.CHIP_11, 3);
			ClearChips();
			RedrawChips();
		}
	}

	private void Step_7(int _count)
	{
		if (_chipType == ChipType.CHIP_11)
		{
			ClearChips();

			// Ends the guided moves: swaps the girl images and sets tutorStep to 8 so the next
			// click finishes.
			if (_count == 0)
			{
				_girl1Image.enabled = false;
				_girl2.SetActive(true);
				Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
				PlayAnim();
				tutorStep++;
			}
			else
			{
				RedrawChips();
			}
		}
	}
}
