/*
 * Base for tappable tiles in the levels scroll. It divides the layout's scale by 1.3 on Awake and
 * tells taps apart from scroll drags. A tap goes to OnClick when the tile is interactable, to
 * OnOpen when it is found but locked, and otherwise plays the blocked sound.
 */
using BraviNor;
using UnityEngine;
using UnityEngine.EventSystems;


public abstract class ScrollElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[SerializeField]
	protected Transform _layoutTransform;

	protected float WIDTH_SCALE = 1.3f;
	protected float HEIGHT_SCALE = 1.3f;
	protected float Z_SCALE = 1f;

	protected float WIDTH_TRANSFORM;
	protected float HEIGHT_TRANSFORM;

	private float ANM_TM = 0.1f;

	protected Vector2 startTouchPos;

	protected bool interactable = false;

	protected void Awake() {
		// Both scales are 1.3, so a scale of 1.3 becomes 1.
		WIDTH_TRANSFORM = _layoutTransform.localScale.x / WIDTH_SCALE;
		HEIGHT_TRANSFORM = _layoutTransform.localScale.y / HEIGHT_SCALE;
		_layoutTransform.localScale = new Vector3 (WIDTH_TRANSFORM, HEIGHT_TRANSFORM, Z_SCALE);
	}

	public void OnPointerDown(PointerEventData eventData) {
		startTouchPos = eventData.position;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Taps are ignored entirely while the levels window is not touchable.
		if (!LevelsWindow.Instance.touchable)
			return;

		// A pointer that moved 10 px or more between down and up counts as a scroll. For example,
		// a 4 px move counts as a tap, while a 30 px move does nothing.
		if (Vector2.Distance(startTouchPos, eventData.position) < 10.0f) {
			if(interactable) {
				OnClick();
			}
			else if (JustFound()) {
				OnOpen();
			}
			else
				Singleton<AudioController>.Instance.PlaySound (SoundType.Blocked);
		}
	}

	protected abstract void OnClick();
	protected abstract bool JustFound();
	protected abstract void OnOpen();

	protected void AnimClick(bool moveUp, System.Action onComplete) {
		ScreenLock.Instance.Activate (false);
		// Appending Deactivate releases the screen lock after the caller's own completion action.
		onComplete += ScreenLock.Instance.Deactivate;

		var localScale = gameObject.transform.localScale;
		localScale = localScale * 0.95f;
		var localX = gameObject.transform.localPosition.x + 3;
		// One ping-pong loop shrinks the object to 95% and back in 0.1 s each way, while nudging
		// it 3 units right and back.
		LeanTween.scale(gameObject, localScale, ANM_TM).setLoopPingPong(1).setOnComplete(onComplete);
		LeanTween.moveLocalX(gameObject, localX, ANM_TM).setLoopPingPong (1);

		if (moveUp) {
			var localY = gameObject.transform.localPosition.y + 10;
			LeanTween.moveLocalY(gameObject, localY, ANM_TM).setLoopPingPong (1);
		}
	}
}
