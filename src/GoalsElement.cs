/*
 * Shows one goal row: below the goal it shows "current/goal" with a proportional bar and unit
 * label, and once the goal is reached it shows a localized done text with a full bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalsElement : MonoBehaviour {

	[SerializeField] Image goalImage;
	[SerializeField] Text goalText;
	[SerializeField] Text unitText;
	[SerializeField] Image barImage;

	public void Show (Sprite sprite, int curState, int goal, string units) {
		
		gameObject.SetActive (true);
		goalImage.sprite = sprite;

		if (curState < goal) {
			goalText.text = curState + "/" + goal;
			barImage.fillAmount = (float)curState / goal;
			unitText.text = units;
			unitText.gameObject.SetActive (true);
		} else {
			goalText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("win_goals_Done");
			barImage.fillAmount = 1f;
			unitText.gameObject.SetActive (false);
		}
	}
}
