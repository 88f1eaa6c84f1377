/*
 * Starts in-app purchases for the UI and grants what was bought. BuyItem stores the caller's
 * completion handler and routes the result to ParseBuy, which InAppController also uses as its
 * fallback when no callback is pending. ParseBuy adds coins, spins or the starter pack bonuses,
 * turns ads off, sends the purchase to sync, then reports to the handler once and clears it.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopManager : MonoBehaviour
{
	private Action<bool, bool> _callOnComplete;

	public Action OnStarterPackBuy;

  public Action onShowLastChance;

  public static ShopManager Instance;
  private InAppController IAC;

	public void Awake()
	{
		Instance = this;
		IAC = InAppController.Instance;
  }

  public void BuyItem(InAppController.InAppItem itemToPass, Action<bool, bool> handler = null)
  {
    // Only one handler is kept; a second BuyItem before the first completes replaces it.
    _callOnComplete = handler;
    // When the purchase cannot start, failure is reported at once as PurchasingUnavailable, so the
    // handler still fires.
    if (!IAC.BuyItem(itemToPass, ParseBuy))
      ParseBuy(false, new InAppController.PurchaseResultData { Item = itemToPass, FailureReason = PurchaseFailureReason.PurchasingUnavailable });
    AnalyticsController.Instance.RegisterPurchaseClicked(itemToPass.ToString());
  }

  public void ParseBuy(bool success, InAppController.PurchaseResultData result)
  {
    if (success)
		{
			switch (result.Item)
			{
				case InAppController.InAppItem.CoinsPack1:
				case InAppController.InAppItem.CoinsPack2:
				case InAppController.InAppItem.CoinsPack3:
				case InAppController.InAppItem.CoinsPack4:
				case InAppController.InAppItem.CoinsPack5:
				case InAppController.InAppItem.CoinsPack1Coins:
				case InAppController.InAppItem.CoinsPack2Coins:
				case InAppController.InAppItem.CoinsPack3Coins:
				case InAppController.InAppItem.CoinsPack4Coins:
				case InAppController.InAppItem.CoinsPack5Coins:
					PlayerData.Instance.CoinsCount += ServerConfig.Instance.GetCoinsCount(result.Item);
					// Any coin purchase during an active shop offer uses the offer up.
					if (OfferController.Instance.ShopOfferActive())
          {
            OfferController.Instance.UtilizeShopOffer();
            ShopWindow.Instance.OnDisableOffer();
          }
					break;
				case InAppController.InAppItem.SpinsPack1:
					PlayerData.Instance.SpinsCount += ServerConfig.Instance.GetSpinsCount(result.Item);
					break;
				case InAppController.InAppItem.StarterPack:
          PlayerPrefs.SetInt("StarterPackPurchased", 1);
					PlayerData.Instance.AddBonusesFromPack(ServerConfig.Instance.Config.GetBonusPack("StarterPack"));
					if (OnStarterPackBuy != null)
					{
						OnStarterPackBuy();
					}
					break;
				// Successful results for items with no grant rule report (false, false) and skip
				// ads, sync and analytics.
				default:
					if (_callOnComplete != null)
						_callOnComplete(false, false);
					_callOnComplete = null;
					return;
			}
			PlayerData.Instance.IsDisabledAds = true;
			SyncController.Instance.SendIAP();

			if (!result.Restored)
			{
				AnalyticsController.Instance.RegisterPurchaseCompleted(result);
			}
		}

    if (_callOnComplete != null)
		{
      // The second argument is true only when the store reported UserCancelled.
      _callOnComplete(success, result.FailureReason == UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled);
		}
    _callOnComplete = null;
  }

  public void RestorePurchases()
  {
		AudioController.Instance.PlaySound(SoundType.ButtonClick, false);
		// The per-item callback ignores its item; false means the store is not initialized or the
		// build type has no restore path.
		var result = InAppController.Instance.RestorePurchases((item) => { });
		if (result == false)
		{
			Debug.Log ("PURCHASING FAILED");
		}
  }
}
