/*
 * Switches a map video icon between its coins and no-coins states and plays a coin-reward
 * animation. AnimateCoins locks the screen, fades the coins icon and builds a pool of ten coins if
 * the list is empty. It sends one coin toward the shop button every 0.1 s, credits the rest of the
 * reward at 1.2 s, and unlocks the screen at 1.6 s.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class VideoIconMap : MonoBehaviour
{
    [SerializeField] private RectTransform shopButtonTransform;
    [SerializeField] private GameObject iconCoins;            
    [SerializeField] private GameObject iconNoCoins;        
    [SerializeField] private GameObject coinsContainer;        
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private List<ShopCoinRemove> coinsList = new List<ShopCoinRemove>();
  
    public void SetVideoAvailable(bool available)
    {
        iconCoins.SetActive(available);
        iconNoCoins.SetActive(!available);
    }

    public void AnimateCoins()
    {
        ScreenLock.Instance.Activate(true);
        LeanTween.alpha(iconCoins, 0.0f, 1.0f);
        iconNoCoins.SetActive(true);
        PrepareCoins();
         
        for (int i = 0; i < coinsList.Count; i++)
        {
            // The loop index is copied so each delayed call sends its own coin.
            int k = i;
            LeanTween.delayedCall(0.1f * i, () => { SendCoin(k); });
        }
        LeanTween.delayedCall(0.6f, () => { Singleton<AudioController>.Instance.PlayLooped(SoundType.TotemCoins); });
        LeanTween.delayedCall(1.2f, () =>
            {
                // Credits VideoCoinsCount minus the number of coins: a reward of 50 with 10 coins
                // adds 40 here. The list is then cleared, so the next AnimateCoins builds ten
                // fresh coins.
                PlayerData.Instance.CoinsCount += Singleton<ServerConfig>.Instance.Config.Ads.VideoCoinsCount - coinsList.Count;
                coinsList.Clear();
                SetVideoAvailable(false);
                // The icon was just hidden by SetVideoAvailable(false), so its alpha is restored
                // to opaque with zero duration.
                LeanTween.alpha(iconCoins, 1.0f, 0.0f);
            });
        LeanTween.delayedCall(1.6f, () =>
            {
                Singleton<AudioController>.Instance.StopLooped(SoundType.TotemCoins);
                ScreenLock.Instance.Deactivate(true);
            });
    }
     
    private void SendCoin(int i)
    {
        var coin = coinsList[i];
        coin.gameObject.SetActive(true); 
        // Random jitter of ±0.25 in x and ±0.5 in y spreads the coins before they move.
        coin.transform.position = new Vector2(coin.transform.position.x + Random.Range(-0.25f, 0.25f), coin.transform.position.y + Random.Range(-0.5f, 0.5f));
        coin.CoinMoveMapVideo();
    }

    private void PrepareCoins()
    {
        // A non-empty list is reused as the pool.
        if (coinsList.Count > 0)
        {
            return;
        }
        for (int i = 0; i < 10; i++)
        {
            var go = Instantiate(coinPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(coinsContainer.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            // Each coin gets the shop button's transform as its target.
            go.GetComponent<ShopCoinRemove>().shopBtnTransform = shopButtonTransform;
            coinsList.Add(go.GetComponent<ShopCoinRemove>());
            go.SetActive(false);
        }
    }
}
