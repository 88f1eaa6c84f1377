/*
 * Destroys its GameObject when an animation calls OnFinished.
 */
using UnityEngine;

public class DestroyOnFinished : MonoBehaviour {
	public void OnFinished() {
		Destroy(gameObject);
	}
}
