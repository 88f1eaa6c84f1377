/*
 * Wraps Unity IAP for the game's coin, spin and starter pack products. A fixed table maps each
 * InAppItem to a store product whose id is the build's bundle id plus a short suffix;
 * initialization registers every non-null entry, and the IStoreListener callbacks fill in
 * localized prices and route purchase results. BuyItem and RestorePurchases store a single pending
 * callback, and CallPurchaseCallback consumes it, falling back to ShopManager.ParseBuy when none
 * is set. The store controller and extension provider are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppController : Singleton<InAppController>, IStoreListener
{
	/// <summary>
	/// Fixed data plus the store's localized metadata for one product; the Localized fields stay
	/// unset until OnInitialized fills them.
	/// </summary>
	public class InAppItemInfo
	{
		public string StoreShortId;

    public ProductType Type;

    public decimal LocalizedPrice;

    public string LocalizedCurrency;

    public string LocalizedPriceString;

    /// <summary>
    /// Integer fallback price, matching DefaultPriceString times 100 in the table, e.g. 199 for
    /// $1.99.
    /// </summary>
    public int DefaultPriceInt;

    public string DefaultPriceString;

    public string LocalizedTitle;

    /// <summary>
    /// Appends StoreShortId straight onto the bundle id, so the short ids carry their own leading
    /// dot: bundle id + ".coins.pack1".
    /// </summary>
    public string StoreId()
    {
      return BuildConfigurator.Instance.GetBundleId() + this.StoreShortId;
    }
  }

  /// <summary>
  /// Result handed to purchase callbacks; Receipt and Signature come from ParceReceipt and are null
  /// for failures and for owned non-consumables reported by BuyItem.
  /// </summary>
  public class PurchaseResultData
  {
    public string TransactionId;

    public InAppItem Item;

    public InAppItemInfo Info;

    public string Receipt;

    public string Signature;

    /// <summary>
    /// Meaningful only on failure; successes carry Unknown.
    /// </summary>
    public UnityEngine.Purchasing.PurchaseFailureReason FailureReason;

    /// <summary>
    /// True when an already-owned non-consumable is reported instead of a new transaction.
    /// </summary>
    public bool Restored;
  }

  /// <summary>
  /// Values are not contiguous: the packs use 1 to 6, the ".c" variants use tens, the starter packs
  /// 101 and 102, and NoItem (-1) marks a store id that matches no table entry.
  /// </summary>
  public enum InAppItem
  {
    NoItem = -1,
    CoinsPack1 = 1,
    CoinsPack2,
    CoinsPack3,
    CoinsPack4,
    CoinsPack5,
    SpinsPack1 = 6,
    CoinsPack1Coins = 11,
    CoinsPack2Coins = 21,
    CoinsPack3Coins = 31,
    CoinsPack4Coins = 41,
    CoinsPack5Coins = 51,
    StarterPack = 101,
    StarterPackFake = 102
  }

  /// <summary>
  /// Outer Unity IAP receipt: Store names the store and Payload holds store-specific data, which is
  /// itself JSON for Google Play and Amazon.
  /// </summary>
  private class ReceiptDO
  {
    public string Store;

    public string Payload;
  }

	private class GooglePayloadDO
	{
		public string json;

		public string signature;
	}

	private class AmazonPayloadDO
	{
		public string receiptId;

		public string userId;
	}

	public bool IsInitializing { get; private set; }

  public bool IsInitialized
  {
    get
    {
      // Ready only after OnInitialized has stored both objects; failed initialization leaves them
      // null.
      return storeController != null && storeExtensionProvider != null;
    }
  }

  private static IStoreController storeController;
  private static IExtensionProvider storeExtensionProvider;
  /// <summary>
  /// Holds at most one outstanding callback; a new BuyItem overwrites one that has not completed
  /// yet.
  /// </summary>
  private Action<bool, PurchaseResultData> purchaseCallback;

  public event Action OnInAppsInitialized;

  /// <summary>
  /// NoItem maps to null, so the lookups skip it and GetItemInfo(NoItem) returns null; the ".c"
  /// entries have no DefaultPriceString.
  /// </summary>
  private Dictionary<InAppItem, InAppItemInfo> itemsInfoDictionary = new Dictionary<InAppItem, InAppItemInfo>
  {
      { InAppItem.NoItem, null },

      { InAppItem.CoinsPack1, new InAppItemInfo
        {
          StoreShortId = ".coins.pack1",
          Type = ProductType.Consumable,
          DefaultPriceInt = 199,
          DefaultPriceString = "$1.99"
				}
      },

      { InAppItem.CoinsPack2, new InAppItemInfo
        {
          StoreShortId = ".coins.pack2",
          Type = ProductType.Consumable,
          DefaultPriceInt = 399,
          DefaultPriceString = "$3.99"
				}
      },

      { InAppItem.CoinsPack3, new InAppItemInfo
        {
          StoreShortId = ".coins.pack3",
          Type = ProductType.Consumable,
          DefaultPriceInt = 799,
          DefaultPriceString = "$7.99"
				}
      },

      { InAppItem.CoinsPack4, new InAppItemInfo
        {
          StoreShortId = ".coins.pack4",
          Type = ProductType.Consumable,
          DefaultPriceInt = 1499,
          DefaultPriceString = "$14.99"
				}
      },

      { InAppItem.CoinsPack5, new InAppItemInfo
        {
          StoreShortId = ".coins.pack5",
          Type = ProductType.Consumable,
          DefaultPriceInt = 2999,
          DefaultPriceString = "$29.99"
				}
      },

			{ InAppItem.SpinsPack1, new InAppItemInfo
			  {
  		    StoreShortId = ".spins.pack1",
  				Type = ProductType.Consumable,
  				DefaultPriceInt = 99,
          DefaultPriceString = "$0.99"
  			}
      },

      { InAppItem.CoinsPack1Coins, new InAppItemInfo
        {
          StoreShortId = ".coins.pack1.c",
          Type = ProductType.Consumable,
          DefaultPriceInt = 199
				}
      },

      { InAppItem.CoinsPack2Coins, new InAppItemInfo
        {
          StoreShortId = ".coins.pack2.c",
          Type = ProductType.Consumable,
          DefaultPriceInt = 399
				}
      },

      { InAppItem.CoinsPack3Coins, new InAppItemInfo
        {
          StoreShortId = ".coins.pack3.c",
          Type = ProductType.Consumable,
          DefaultPriceInt = 799
				}
      },

      { InAppItem.CoinsPack4Coins, new InAppItemInfo
        {
          StoreShortId = ".coins.pack4.c",
          Type = ProductType.Consumable,
          DefaultPriceInt = 1499
				}
      },

      { InAppItem.CoinsPack5Coins, new InAppItemInfo
        {
          StoreShortId = ".coins.pack5.c",
          Type = ProductType.Consumable,
          DefaultPriceInt = 2999
				}
      },

      { InAppItem.StarterPack, new InAppItemInfo
        {
          StoreShortId = ".packs.starter",
          Type = ProductType.Consumable,
          DefaultPriceInt = 499,
          DefaultPriceString = "$4.99"
				}
      },

			{ InAppItem.StarterPackFake, new InAppItemInfo
			  {
  		    StoreShortId = ".packs.starter.full",
  				Type = ProductType.Consumable,
  				DefaultPriceInt = 2999,
          DefaultPriceString = "$29.99"
  			}
      }
  };

  /// <summary>
  /// Retries initialization on every focus change while the device is online and the store is not
  /// ready, so a launch without network can recover later.
  /// </summary>
  private void OnApplicationFocus(bool hasFocus)
  {
    if (Application.internetReachability != NetworkReachability.NotReachable && storeController == null)
    {
      InitializePurchasing();
    }
  }

  private void InitializePurchasing()
  {
    if (IsInitialized)
    {
      return;
    }

    // Each product is registered under the same id for both Google Play and the Apple store.
    var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

    foreach (var itemInfo in itemsInfoDictionary.Values)
    {
      if (itemInfo == null)
      {
        continue;
      }
      builder.AddProduct(itemInfo.StoreId(), itemInfo.Type, new IDs
      {
        { itemInfo.StoreId(), "GooglePlay", "AppleAppStore" }
      });
    }

    // Initialization is asynchronous; OnInitialized or OnInitializeFailed reports the outcome.
    UnityPurchasing.Initialize(this, builder);

    if (OnInAppsInitialized != null)
    {
      OnInAppsInitialized();
    }
  }

  /// <summary>
  /// Returns false when nothing was started, and then callback is never called; true when a
  /// purchase was started or an owned non-consumable was reported at once. Exceptions are logged
  /// and count as false.
  /// </summary>
  public bool BuyItem(InAppItem item, Action<bool, PurchaseResultData> callback)
  {
    if (item == InAppItem.NoItem || !IsInitialized)
    {
      return false;
    }
    try
    {
      // Items missing from the table throw here and the catch turns that into false.
      var product = storeController.products.WithID(itemsInfoDictionary[item].StoreId());
      if (product != null)
      {
        // Every table entry is Consumable, so with the current table this branch is not taken; it
        // reports an owned non-consumable as restored without a new charge.
        if (product.definition.type == ProductType.NonConsumable && product.hasReceipt)
        {
          purchaseCallback = callback;
          CallPurchaseCallback(true, product.transactionID, item, null, null, UnityEngine.Purchasing.PurchaseFailureReason.Unknown, true);
          return true;
        }

        if (product.availableToPurchase)
        {
          // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, which consume
          // purchaseCallback.
          storeController.InitiatePurchase(product);
          purchaseCallback = callback;
          return true;
        }
      }
    }
    catch (Exception e)
    {
      Debug.Log("BuyProduct: FAIL. Exception during purchase. " + e);
    }
    return false;
  }

  /// <summary>
  /// Returns false when not initialized or for a build type other than Google Play, Amazon and
  /// Apple Store.
  /// </summary>
  public bool RestorePurchases(Action<InAppItem> callback)
  {
    if (!IsInitialized)
    {
      return false;
    }

    if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.GooglePlay || BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.Amazon)
    {
      // These builds restore by scanning the products the controller already holds, calling
      // callback for each non-consumable that has a receipt.
      foreach (var product in storeController.products.all)
      {
        var item = ItemById(product.definition.id);
        if (item == InAppItem.NoItem)
        {
          continue;
        }
        if (product.definition.type == ProductType.NonConsumable && product.hasReceipt && product.receipt != null && callback != null)
        {
          callback(item);
        }
      }
      return true;
    }
    else if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.AppleStore)
    {
      Action<bool, PurchaseResultData> restorePurchasesCallback = null;
      // CallPurchaseCallback clears purchaseCallback before invoking it, so the handler reinstalls
      // itself to receive every restored transaction that follows; it stays installed until a
      // BuyItem replaces it.
      restorePurchasesCallback = (result, data) =>
      {
        if (callback != null)
        {
          callback(data.Item);
        }

        purchaseCallback = restorePurchasesCallback;
      };
      purchaseCallback = restorePurchasesCallback;
      var appleExtensions = storeExtensionProvider.GetExtension<IAppleExtensions>();
      // The completion result is ignored; restored items arrive only through the handler above.
      appleExtensions.RestoreTransactions((result) => { });
      return true;
    }
    return false;
  }

  /// <summary>
  /// Throws for values not in the table; NoItem gives null.
  /// </summary>
  public InAppItemInfo GetItemInfo(InAppItem item)
  {
    return itemsInfoDictionary[item];
  }

	#region IStoreListener

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("GEMSMELODYXXX, OnInitialized");
		storeController = controller;
		storeExtensionProvider = extensions;
		// Copies localized price, title and currency onto the matching table entries; store
		// products with no table entry are skipped.
		foreach (var product in storeController.products.all)
		{
			var itemInfo = ItemInfoById(product.definition.id);
			if (itemInfo != null)
			{
				itemInfo.LocalizedPriceString = product.metadata.localizedPriceString;
				itemInfo.LocalizedTitle = product.metadata.localizedTitle;
				itemInfo.LocalizedCurrency = product.metadata.isoCurrencyCode;
				itemInfo.LocalizedPrice = product.metadata.localizedPrice;
			}
		}

		IsInitializing = false;

		if (OnInAppsInitialized != null)
		{
			OnInAppsInitialized();
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("GEMSMELODYXXX, OnInitializeFailed, " + error);
		IsInitializing = false;
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Grants through the pending callback or ShopManager.ParseBuy and returns Complete right
	/// after, so the store treats the transaction as finished; an unknown product id arrives as
	/// NoItem with null Info.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.Log("GEMSMELODYXXX, ProcessPurchase, " + args.purchasedProduct.definition.id);
		var item = ItemById(args.purchasedProduct.definition.id);
    string receipt, signature;
    ParceReceipt(args.purchasedProduct.receipt, out receipt, out signature);

    CallPurchaseCallback(true, args.purchasedProduct.transactionID, item, receipt, signature, UnityEngine.Purchasing.PurchaseFailureReason.Unknown, false);

    return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Reports failure with the store's reason; transaction id and receipt fields are null.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		var item = ItemById(product.definition.id);
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		CallPurchaseCallback(false, null, item, null, null, failureReason, false);
	}

	#endregion

	/// <summary>
	/// Copies the callback to a local and clears the field before calling it, so a callback that
	/// starts a new purchase or reinstalls itself, as the Apple restore handler does, is not wiped
	/// afterwards.
	/// </summary>
	private void CallPurchaseCallback(bool success, string transactionId, InAppItem inAppItem, string receipt, string signature, PurchaseFailureReason failureReason, bool restored)
	{
		if (purchaseCallback == null)
		{
			// Results with no request pending, such as a ProcessPurchase with no BuyItem in
			// progress, go to ShopManager.ParseBuy so the goods are still granted.
			purchaseCallback = ShopManager.Instance.ParseBuy;
		}
		var tempCallback = purchaseCallback;
		purchaseCallback = null;
		tempCallback(success,
			new PurchaseResultData
			{
				TransactionId = transactionId,
				Item = inAppItem,
				Info = itemsInfoDictionary[inAppItem],
				Receipt = receipt,
        Signature = signature,
        FailureReason = failureReason,
        Restored = restored
      });
	}

	private InAppItem ItemById(string itemId)
	{
		// Linear search for the key whose full store id equals itemId; NoItem when none matches.
		return itemsInfoDictionary.Keys.Where((item) => itemsInfoDictionary[item] != null && itemsInfoDictionary[item].StoreId() == itemId).DefaultIfEmpty(InAppItem.NoItem).First();
	}

	private InAppItemInfo ItemInfoById(string itemId)
	{
		// Same search returning the entry itself, or null.
		return itemsInfoDictionary.Values.FirstOrDefault((itemInfo) => itemInfo != null && itemInfo.StoreId() == itemId);
	}
  /// <summary>
  /// Apple store: the payload is the receipt and there is no signature; Google Play: the payload's
  /// json and signature fields; Amazon: receiptId and userId. Any other store, empty input or
  /// unparsable layer leaves both outputs null.
  /// </summary>
  private void ParceReceipt(string jsonData, out string receipt, out string signature)
  {
    receipt = null;
    signature = null;
    if (string.IsNullOrEmpty(jsonData))
    {
      return;
    }

    var receiptInfoDO = JsonReader.Deserialize<ReceiptDO>(jsonData);
    if (receiptInfoDO == null)
    {
      return;
    }

    if (receiptInfoDO.Store == "AppleAppStore")
    {
      receipt = receiptInfoDO.Payload;
    }
    else if (receiptInfoDO.Store == "GooglePlay")
    {
      var payloadDO = JsonReader.Deserialize<GooglePayloadDO>(receiptInfoDO.Payload);
      if (payloadDO == null)
      {
        return;
      }
      receipt = payloadDO.json;
      signature = payloadDO.signature;
    }
    else if (receiptInfoDO.Store == "AmazonApps")
    {
      var payloadDO = JsonReader.Deserialize<AmazonPayloadDO>(receiptInfoDO.Payload);
      if (payloadDO == null)
      {
        return;
      }
      receipt = payloadDO.receiptId;
      signature = payloadDO.userId;
    }
  }
}
