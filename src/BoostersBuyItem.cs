/*
 * One purchase option in a boosters shop. amountIndex selects both the pack size from server
 * config and the price from the costs array passed in. The button reports (amount, cost) to the
 * callback given in SetAppearance. Activate and Deactivate toggle the button and dim its images
 * and texts; UpdateState chooses between them by comparing the player's coins with the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostersBuyItem : MonoBehaviour
{
    [SerializeField] private int amountIndex;
    [SerializeField] private Button pressBtn;
    [SerializeField] private Image iconImg;
    [SerializeField] private Image panelImg;
    [SerializeField] private Image coinsImg;
    [SerializeField] private Text amountTxt;
    [SerializeField] private Text costTxt;
        
    private int currentCost;
    private int amount;
    private System.Action<int, int> onBtnPress;

    /// <summary>
    /// Images are tinted white at 0.3 alpha, while texts get an opaque muted colour.
    /// </summary>
    private Color COLOR_HALF_ALPHA = new Color(1.0f, 1.0f, 1.0f, 0.3f);
    private Color COLOR_HALF_TEXT = new Color32(105, 157, 135, 255);

    public void SetAppearance(Sprite iconSprite, int[] costs, System.Action<int, int> onPress)
    {
        // amountIndex must be valid in both arrays; e.g. index 1 with packs [1, 3, 5] gives amount
        // 3, priced at costs[1].
        amount = Singleton<ServerConfig>.Instance.Config.Common.BoostersPacks[amountIndex];
        currentCost = costs[amountIndex];

        iconImg.sprite = iconSprite;
        onBtnPress = onPress;
        costTxt.text = currentCost.ToString();
        amountTxt.text = amount.ToString();
    }

    void OnEnable()
    {
        // The lambda reads amount and cost at click time, so a later SetAppearance is still
        // reported; onBtnPress stays null until SetAppearance runs.
        pressBtn.onClick.AddListener(() => onBtnPress(amount, currentCost));
    }

    void OnDisable()
    {
        pressBtn.onClick.RemoveAllListeners();
    }

    void UpdateState()
    {
        // Coins exactly equal to the cost count as affordable.
        if (PlayerData.Instance.CoinsCount < currentCost)
        {
            Deactivate();
        }
        else
        {
            Activate();
        }
    }

    public void Activate()
    {
        pressBtn.enabled = true;

        iconImg.color = Color.white;
        panelImg.color = Color.white;
        coinsImg.color = Color.white;

        amountTxt.color = Color.white;
        costTxt.color = Color.white;
    }

    public void Deactivate()
    {
        pressBtn.enabled = false;

        iconImg.color = COLOR_HALF_ALPHA;
        panelImg.color = COLOR_HALF_ALPHA;
        coinsImg.color = COLOR_HALF_ALPHA;

        amountTxt.color = COLOR_HALF_TEXT;
        costTxt.color = COLOR_HALF_TEXT;
    }
}
