/*
 * Makes the attached image pulse its alpha toward 0.8 forever, each instance with a random 4–8
 * second period.
 */
using UnityEngine;
using UnityEngine.UI;


public class MainMenuCrystalsShine : MonoBehaviour {
	private void Start(){
		Image img = GetComponent<Image> ();
		float period = 6.0f + Random.Range(-2.0f, 2.0f);
		LeanTween.alpha(img.rectTransform, 0.8f, period).setLoopPingPong().setEase(LeanTweenType.easeInExpo );
	}
}
