/*
 * Runs the handler set through SetHandler when an animation calls OnFinished, or destroys its
 * GameObject if no handler was set.
 */
using System;
using UnityEngine;

public class AnimationCustomEnd : MonoBehaviour {
	private Action endHandler;

	public void SetHandler(Action handler) {
		endHandler = handler;
	}

	public void OnFinished() {
		if (endHandler != null)
			endHandler();
		else
			Destroy(gameObject);
	}
}
