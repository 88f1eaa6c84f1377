/*
 * Plays the StripPlay animation from its start after a random 2–6 s delay. Disabling the object
 * cancels the pending call by its stored id.
 */
using UnityEngine;

public class RandomStripMove : MonoBehaviour
{

	private int animID;

	private Animator _animator;

	private void Awake()
	{
		this._animator = base.gameObject.GetComponent<Animator>();
	}

	private void WaitAnimation()
	{ 


		this.animID = LeanTween.delayedCall(Random.Range(2f, 6f), delegate()
		{
			this._animator.Play("StripPlay", 0, 0f);
		}).id;
	}

	private void OnDisable()
	{
		LeanTween.cancel(this.animID);
	}
}
