/*
 * Holds three chip sprites for a magnet effect; SetInitial gives all three the same sprite and
 * stores an end handler. Unlock and OnFinished are public for outside callers. OnFinished runs the
 * handler if one was given and otherwise destroys the effect object.
 */
using UnityEngine;

public class ThreeMagnetEffect : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer centerChip = null;
    [SerializeField]
    private SpriteRenderer leftChip = null;
    [SerializeField]
    private SpriteRenderer rightChip = null;

    private System.Action endHandler;

    public void SetInitial(Sprite chipSprite, System.Action handler)
    {
        centerChip.sprite = chipSprite;
        leftChip.sprite = chipSprite;
        rightChip.sprite = chipSprite;
        endHandler = handler;
    }

    public void Unlock()
    {
        ScreenLock.Instance.Deactivate(true);
    }

    public void OnFinished()
    {
        if (endHandler != null)
        {
            endHandler();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
