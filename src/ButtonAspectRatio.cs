/*
 * Enlarges the rect by 10% on screens with a ratio below 1.5, so 200×100 becomes 220×110.
 */
using UnityEngine;

public class ButtonAspectRatio : MonoBehaviour {
    [SerializeField]
    private RectTransform _recTransform;

    private void Awake() {
        if (WindowManager.Instance.ScreenRatio < 1.5f) {
            _recTransform.sizeDelta *= 1.1f;
        }        
    }
}
