/*
 * Shows one coin pack in the shop and buys it on click. The price shows the default string when
 * offline and the localized one otherwise. While a shop offer is active the pack switches to the
 * offer product: the offer amount takes the main label and the normal amount goes to the offer
 * container.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    [SerializeField]
    Button button;

    [SerializeField]
    Text priceText;
    [SerializeField]
    Text amountText;
    [SerializeField]
    GameObject amountOfferContainer;
    [SerializeField]
    Text amountOfferText;

    [SerializeField]
    InAppController.InAppItem item = InAppController.InAppItem.NoItem;

    [SerializeField]
    InAppController.InAppItem itemOfferCoins = InAppController.InAppItem.NoItem;

    /// <summary>
    /// The product a click actually buys. It starts as item, SetOfferTextsCoins swaps it to
    /// itemOfferCoins, and OnDisableOffer restores it.
    /// </summary>
    InAppController.InAppItem BuyItem;

    void Awake()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            priceText.text = Singleton<InAppController>.Instance.GetItemInfo(item).DefaultPriceString;
        }
        else
        {
            priceText.text = Singleton<InAppController>.Instance.GetItemInfo(item).LocalizedPriceString;
        }

        amountText.text = Singleton<ServerConfig>.Instance.GetCoinsCount(item).ToString();

        BuyItem = item;

        if (OfferController.Instance.ShopOfferActive())
        {
            SetOfferTexts();
        }      

        SetOnButtonClick();
    }

    public void SetOfferTexts()
    {
        SetOfferTextsCoins();
    }

    public void SetOfferTextsCoins()
    {
        BuyItem = itemOfferCoins;

        amountOfferContainer.SetActive(true);
        // The side label keeps the normal amount while the main label shows the offer amount.
        amountOfferText.text = Singleton<ServerConfig>.Instance.GetCoinsCount(item).ToString();
        amountText.text = Singleton<ServerConfig>.Instance.GetCoinsCount(itemOfferCoins).ToString();
    }

    /// <summary>
    /// Restores the labels and the normal product.
    /// </summary>
    public void OnDisableOffer()
    {
        BuyItem = item;
        amountOfferContainer.SetActive(false);
        amountText.text = Singleton<ServerConfig>.Instance.GetCoinsCount(item).ToString();
    }

    void SetOnButtonClick()
    {
        // The listener reads BuyItem at click time, so offer switches made after Awake apply to
        // later purchases.
        button.onClick.AddListener(() =>
        {
            if (ShopWindow.Instance.CheckForInternet())
            {
                ShopManager.Instance.BuyItem(BuyItem, AfterBuy);
            }
        });
    }

    /// <summary>
    /// A purchase that fails without being canceled shows the failure popup; a canceled one shows
    /// nothing.
    /// </summary>
    void AfterBuy(bool success, bool canceled)
    {
        if (success)
        {
            ShopWindow.Instance.ShowPurchasePopup(true);
        }
        else if (!canceled)
        {
            ShopWindow.Instance.ShowPurchasePopup(false);
        }
    }
}
