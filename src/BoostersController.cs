/*
 * Tracks which booster (Hammer or Magnet) is armed for the next chip tap, and enables or blocks
 * the booster buttons. When a booster is used or pause is clicked, OnEnable's subscriptions clear
 * the active booster and re-enable all buttons. Tutorial mode disables every other booster, and
 * the next user click raises the blocker.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BoostersController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently woken instance wins.
	/// </summary>
	public static BoostersController Instance;

	public List<BoosterSelector> boosters = new List<BoosterSelector>();

	public Action OnUserClick;
	public Action OnReverseUsed;
	public Action OnShuffleUsed;
	public Action OnHammerUsed;
	public Action OnMagnetUsed;
	public Action OnPauseClick;
	
	public Action OnHammerUsedTutorial;
	public Action OnMagnetUsedTutorial;
	
	public GameObject boostersBlocker;
	
	bool tutorialMode;

	public BoosterType ActiveBooster { get; set; }

	void Awake() {
		Instance = this;
		ResetBooster ();
		ReleaseBoosters ();
	}

	/// <summary>
	/// The used and pause actions also clear the armed booster and unlock the buttons. The
	/// subscriptions are removed in OnDisable so they are not added twice.
	/// </summary>
	void OnEnable() {
		OnHammerUsed += ResetBooster;
		OnMagnetUsed += ResetBooster;
		
		OnReverseUsed += ReleaseBoosters;
		OnShuffleUsed += ReleaseBoosters;
		OnHammerUsed += ReleaseBoosters;
		OnMagnetUsed += ReleaseBoosters;
		OnPauseClick += ResetBooster;
		OnPauseClick += ReleaseBoosters;
	}

	void OnDisable() {
		OnHammerUsed -= ResetBooster;
		OnMagnetUsed -= ResetBooster;
		
		OnReverseUsed -= ReleaseBoosters;
		OnShuffleUsed -= ReleaseBoosters;
		OnHammerUsed -= ReleaseBoosters;
		OnMagnetUsed -= ReleaseBoosters;
		OnPauseClick -= ResetBooster;
		OnPauseClick -= ReleaseBoosters;
	}
	
	public void ResetBooster ()
	{
		ActiveBooster = BoosterType.None;
	}

	/// <summary>
	/// Returns true when an armed Hammer or Magnet consumes the tap on this chip. Returns false
	/// when none is armed.
	/// </summary>
	public bool CheckForActiveBoosters(ChipBehavior chipBehavior)
	{
            if (ActiveBooster == BoosterType.Hammer)
            {
                GameManager.Instance.OnHammer(chipBehavior);
                return true;
            }
            if (ActiveBooster == BoosterType.Magnet)
            {
                GameManager.Instance.OnMagnet(chipBehavior);
                return true;
            }
            return false;
    }
	
	public void SetSilentSwitch (BoosterType type)
	{
		foreach (BoosterSelector booster in boosters)
			if (booster.type == type)
				booster.SilentSwitch = true;
	}
	
	/// <summary>
	/// With value true, every booster except the given type is disabled. With false, all boosters
	/// are released.
	/// </summary>
	public void SetBoosterState(BoosterType type, bool value = true) {
		if (value) {
			foreach (BoosterSelector booster in boosters) {
				if (booster.type != type)
					booster.Enabled = false;
			}
		} else {
			ReleaseBoosters ();
		}
	}
	
	void ReleaseBoosters() {
		boostersBlocker.SetActive (false);
		tutorialMode = false;
		foreach (BoosterSelector a in boosters) {
			a.Enabled = true;
		}
	}
	
	/// <summary>
	/// In tutorial mode, the first click after setup shows the blocker before listeners are
	/// notified.
	/// </summary>
	public void CallOnUserClick() {
		if (tutorialMode)
			boostersBlocker.SetActive (true);
		if (OnUserClick != null)
			OnUserClick();
	}
	
	public void SetBoosterTutorial (BoosterType type) {
		SetBoosterState (type);
		tutorialMode = true;
	}
}
