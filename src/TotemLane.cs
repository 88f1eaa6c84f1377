/*
 * Rolls one vertical strip of tiles and stops it on a chosen tile. StartRolling stores the target
 * tile and a loop count. LetRoll then repeatedly tweens the strip to the reset height and snaps it
 * back to zero. When the loops run out, SetFinalPosition overshoots the target, and BounceOnFinish
 * settles the strip on it, plays a stop sound and invokes the caller's callback.
 */
using UnityEngine;
using System;

public class TotemLane : MonoBehaviour
{
	[SerializeField]
	private RectTransform firstTileMask;
	
	private RectTransform rectTransform;
	
	private Action _callback;

	/// <summary>
	/// Negated y of the first tile mask; each roll loop tweens the strip to this height, then snaps
	/// it back to zero.
	/// </summary>
	private float valToResetPos;
	private float tileHeight;
	private int finalY;
	private int iterationsLeft;
	private int curNum;

	[SerializeField]
	private float speedMultiplier = 1f;
	private float SPEED = 1400;

	private void Awake()
	{
		rectTransform = transform as RectTransform;
		valToResetPos = -1 * firstTileMask.anchoredPosition.y;
		tileHeight = firstTileMask.rect.height;
		// Scales the base speed once per instance. Calling Awake again would multiply it again.
		SPEED *= speedMultiplier;
	
	}

	public void SetRandomPosition()
	{
		// The int overload excludes the maximum, so this picks tiles 1 through 7.
		int random = UnityEngine.Random.Range(1, 8);
		rectTransform.anchoredPosition = new Vector2(0, GetPositionY(random));
	}

	public void SetRollPosition(int position)
	{
		rectTransform.anchoredPosition = new Vector2(0, GetPositionY(position));
	}

	/// <summary>
	/// Tile 1 sits at y 0 and each later tile is one tile height lower. With a height of 100, tile
	/// 3 gives -200.
	/// </summary>
	private float GetPositionY(int pos)
	{
		return tileHeight * (pos - 1) * -1;
	}

	//--------------------

	public void StartRolling(int spinIncr, int finalPos, int num, Action callback)
	{
		_callback = callback;
		finalY = finalPos;
		// Every lane spins at least two loops. A larger spinIncr adds loops, so that lane stops
		// later.
		iterationsLeft = 2 + spinIncr;
		curNum = num;
		LetRoll();
	}

	private void LetRoll()
	{
		if(iterationsLeft > 0 )
		{	
			iterationsLeft--;
			
			// setSpeed makes the tween's duration depend on the distance covered, so the 1-second
			// argument does not set the timing.
			LeanTween.move(rectTransform, new Vector3(0, valToResetPos, 0), 1f).setSpeed(SPEED).setOnComplete(()=>
			{
					rectTransform.anchoredPosition = Vector2.zero;
					LetRoll();
			});
		}
		else
			SetFinalPosition();
	}

	private void SetFinalPosition()
	{
		// Aims 60 units past the target tile so that BounceOnFinish can spring back onto it.
		float posY = GetPositionY(finalY) - 60;
		
		// y values fall as tiles go down, so a strip at or above the overshoot point can move
		// straight to it. Otherwise it first finishes one more loop from zero.
		if(rectTransform.anchoredPosition.y >= posY)
		{
			LeanTween.move(rectTransform, new Vector3(0, posY, 0), 1f).setSpeed(SPEED).setOnComplete(BounceOnFinish);
		}
		else
		{
			LeanTween.move(rectTransform, new Vector3(0, valToResetPos, 0), 1f).setSpeed(SPEED).setOnComplete(()=>
			{
				rectTransform.anchoredPosition = Vector2.zero;
				LeanTween.move(rectTransform, new Vector3(0, posY, 0), 1f).setSpeed(SPEED).setOnComplete(BounceOnFinish);
			});
		}
	
		
	}


	private void BounceOnFinish()
	{
		float endValue = GetPositionY(finalY);
		
		// The easeOutBack tween lands exactly on the tile, and only its completion fires the
		// caller's callback.
		LeanTween.move(rectTransform, new Vector3(0, endValue, 0), 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(_callback);

		const int stopSoundAdd = (int)SoundType.TotemStop1;
		// Stop sounds for each reel follow one another in SoundType, starting at TotemStop1.
		Singleton<AudioController>.Instance.PlaySound((SoundType)(curNum + stopSoundAdd));
		// Only the lane whose number is 2 ends the looping spin sound.
		if (curNum == 2)
		{
			Singleton<AudioController>.Instance.StopLooped(SoundType.TotemSpin);
		}
	}

}
