/*
 * Fills one row of a piece info panel with an optional text, image and amount, and then activates
 * the row. OnDisable hides the text, image and amount, so a reused row shows only what the next
 * SetAppearance call supplies.
 */
using UnityEngine;
using UnityEngine.UI;

public class PieceInfoPanelItem : MonoBehaviour {
    [SerializeField] private Text InfoText;

    [SerializeField] private Image InfoImage;

    [SerializeField] private Text AmountText;

    /// <summary>
    /// Empty text or a null sprite leaves those parts as they are instead of hiding them; only the
    /// amount is hidden when it is empty.
    /// </summary>
    public void SetAppearance(string infoText, Sprite imageSprite, string amount) {
        if(!string.IsNullOrEmpty(infoText) && InfoText != null) {
            InfoText.gameObject.SetActive(true);
            InfoText.text = infoText;
        }
        if(imageSprite != null) {
            InfoImage.gameObject.SetActive(true);
            InfoImage.sprite = imageSprite;
        }

        if(!string.IsNullOrEmpty(amount)) {
            this.AmountText.text = amount;
            this.AmountText.gameObject.SetActive(true);
        }
        else {
            this.AmountText.gameObject.SetActive(false);
        }
        
        this.gameObject.SetActive(true);
    }

    public void SetAppearance(string infoText, Sprite imageSprite = null, int amount = 0) {
        // A positive amount gets a plus sign, so 5 becomes +5. Zero or a negative amount hides it.
        if(amount > 0) {
            SetAppearance(infoText, imageSprite, "+" + amount);
        }
        else {
            SetAppearance(infoText, imageSprite, null);
        }
    }

    /// <summary>
    /// This changes only the text. The text stays hidden unless SetAppearance showed it.
    /// </summary>
    public void SetText(string infoText) {
        if(this.InfoText != null) {
            InfoText.text = infoText;
        }
    }

    void OnDisable() {
        if(InfoText != null) {
            InfoText.gameObject.SetActive(false);
        }
        InfoImage.gameObject.SetActive(false);
        AmountText.gameObject.SetActive(false);
    }
}
