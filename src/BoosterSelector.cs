/*
 * Holds the shared fields and flags for booster buttons and toggles, while subclasses supply the
 * availability check and the counter display.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BoosterSelector : MonoBehaviour {
    public GameObject anim;
    public Image mainImage;
    public Text counterText;
    public BoosterType type;

    public bool Enabled { get; set; }
    public bool SilentSwitch { get; set; }

    protected abstract bool IsAvailable();
    protected abstract void UpdateCounter();
}
