/*
 * Shows a countdown step by putting one sprite on each renderer and passing onEnd to the
 * AnimationCustomEnd component's SetHandler.
 */
using System;
using UnityEngine;

public class CountdownEffect : MonoBehaviour
{
	[SerializeField]
	AnimationCustomEnd customEnd;

	[SerializeField]
	SpriteRenderer rendererBefore;

	[SerializeField]
	SpriteRenderer rendererAfter;

	public void Appear(Sprite spriteBefore, Sprite spriteAfter, Action onEnd)
	{
		rendererBefore.sprite = spriteBefore;
		rendererAfter.sprite = spriteAfter;
		customEnd.SetHandler(onEnd);
	}
}
