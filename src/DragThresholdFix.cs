/*
 * Once at Awake, multiplies the event system's drag threshold by the canvas scale factor,
 * truncating the result to an int.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThresholdFix : MonoBehaviour
{
    [SerializeField]
    private EventSystem myEventSystem;
    [SerializeField]
    private Canvas myCanvas;

    private void Awake()
    {
        myEventSystem.pixelDragThreshold = (int)(myEventSystem.pixelDragThreshold * myCanvas.scaleFactor);
    }
}
