/*
 * Rotates each listed shine image by -90 degrees over five seconds, repeating from the start on
 * every loop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedCircleShine : MonoBehaviour {
    [SerializeField]
    private List<Image> shineImgs;

    public void Start() {
        foreach(var img in shineImgs) {
            LeanTween.rotate(img.gameObject.GetComponent<RectTransform>(), -90f, 5f).setLoopClamp();
        }
    }
}
