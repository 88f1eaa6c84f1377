/*
 * Shrinks the object to zoomScale of its scale at press time over 0.1 seconds, then tweens it back
 * once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickZoom : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private float zoomScale = 0.95f;

    public void OnPointerDown(PointerEventData eventData)
    {
        LeanTween.scale(gameObject, gameObject.transform.localScale * zoomScale, 0.1f).setLoopPingPong(1);
    }
}
