/*
 * Hides its GameObject when an animation calls OnFinished.
 */
using UnityEngine;

public class DeactivateOnFinished : MonoBehaviour {
	public void OnFinished() {
        gameObject.SetActive(false);
	}
}
