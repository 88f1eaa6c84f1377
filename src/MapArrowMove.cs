/*
 * Shows a localized arrow label above or below a marker and bobs the object up and down with
 * LeanTween.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class MapArrowMove : MonoBehaviour {
	[SerializeField]
	private Text _topText;
	[SerializeField]
	private Text _bottomText;
	[SerializeField]
	private GameObject _topMark;
	[SerializeField]
	private GameObject _bottomMark;



	private void Awake() {
		_topMark.SetActive(false);
		_bottomMark.SetActive(false);

		_topText.text = LanguageManager.Instance.GetTextValue("map_arrowText");
		_bottomText.text = LanguageManager.Instance.GetTextValue("map_arrowText");
	}

	public void SetStart(string _place, string _text, float startY) {
		_topMark.SetActive(false);
		_bottomMark.SetActive(false);

		// Only the exact string "TOP" selects the top mark; any other value, null included, uses
		// the bottom one.
		if (_place == "TOP") {
			_topMark.SetActive(true);
			_topText.text = _text;
		}
		else {
			_bottomMark.SetActive(true);
			_bottomText.text = _text;
		}

		StartLoop (startY);
	}

	public void StartLoop(float startY) {
		// Cancelling first stops repeated calls from stacking tweens. The object then ping-pongs
		// between its current y and startY + 0.1, taking MapWindow's loop time each way.
		LeanTween.cancel(gameObject);
		LeanTween.moveY(gameObject, startY + 0.1f, MapWindow.Instance._setLoopTime).setLoopPingPong().setEase(LeanTweenType.easeOutQuad );
	}
}
