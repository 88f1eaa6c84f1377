/*
 * Turns a vertical swipe on the totem hand into a spin. A swipe over 20 px with spins left plays
 * the hand animation and starts the totems panel rolling; otherwise a blocked sound plays, and
 * every third such attempt opens the buy-spins flow on MapWindow. Arrows blink in a loop of
 * LeanTween delayed calls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Totem hand.
/// </summary>
public class TotemHand : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	private Totems _totemsPanel;

	[SerializeField]
	private RectTransform _handUp;

	[SerializeField]
	private RectTransform _handMiddle;

	[SerializeField]
	private RectTransform _handDown;

	[SerializeField]
	private Animation _animation;

	[SerializeField]
	private GameObject _arrowsContainer;

	[SerializeField]
	private List<RectTransform> _arrows = new List<RectTransform>();

	private Vector2 _startSwipe = Vector2.zero;
	private Vector2 _endSwipe = Vector2.zero;

	private float _delta = 20f;

	/// <summary>
	/// Blocked attempts; back to 0 on reaching 3.
	/// </summary>
	private int _try = 0;

	private const float ANM_TM = 0.05f;
	private const float ARR_ANM = 0.05f;

	public void Start() {
		AnimateArrow(0);
		_animation.Stop();
	}

	public void OnDestroy() {
		// cancelAll stops every LeanTween tween and delayed call, ending the arrow loop.
		LeanTween.cancelAll();
	}

	public void OnPointerDown(PointerEventData eventData) {
		_startSwipe = eventData.position;
	}

	public void OnPointerUp(PointerEventData eventData) {
		_endSwipe = eventData.position;

		if (IsSwiped()) {

			if (PlayerData.Instance.SpinsCount > 0) {
				AnimateHand();
				_totemsPanel.StartRolling();
				Singleton<AudioController>.Instance.PlaySound(SoundType.TotemPull);
			} else {
				Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
				_try += 1;
				if (_try == 3) {
					MapWindow.Instance.OnBuyTotemsButtonClick();
					_try = 0;
				}
			}

		} else {

			Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
			_try += 1;
			if (_try == 3) {
				MapWindow.Instance.OnBuyTotemsButtonClick();
				_try = 0;
			}
		}
	}

	private bool IsSwiped() {
		// Only vertical distance counts: y 100 to 125 is 25 > 20, a swipe.
		if (Mathf.Abs(_endSwipe.y - _startSwipe.y) > _delta) {
			return true;
		}
		return false;
	}

	private void AnimateHand() {
		Totems.Instance.OnHandClick();
		_animation.Play();
	}

	public void StopHand() {
		_animation.Stop();
	}

	/// <summary>
	/// Each arrow goes to full alpha over 0.05 s, back to 0.5, and the next starts 0.075 s later;
	/// after the last, a 1 s pause, then index 0 again.
	/// </summary>
	private void AnimateArrow(int index) {
		if (index >= _arrows.Count) {
			index = 0;
			LeanTween.delayedCall(1f, delegate { AnimateArrow(index); });
			return;
		}
		LeanTween.alpha(_arrows[index], 1f, ARR_ANM);
		LeanTween.delayedCall(ARR_ANM, delegate {
			LeanTween.alpha(_arrows[index], 0.5f, ARR_ANM);
		});
		LeanTween.delayedCall(ARR_ANM * 1.5f, delegate { AnimateArrow(index + 1); });
	}

	private void TryClick() {
		if (PlayerData.Instance.SpinsCount > 0) {
			_try = 0;
			AnimateHand();
			_totemsPanel.StartRolling();
			AnalyticsController.Instance.RegisterTotemsSpin();
			Singleton<AudioController>.Instance.PlaySound(SoundType.TotemPull);
		} else {
			Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked);
			_try += 1;
			if (_try == 3) {
				MapWindow.Instance.OnBuyTotemsButtonClick();
				_try = 0;
			}
		}
	}
}
