using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopCoinShine : MonoBehaviour
{

    public Image _shine;

    private const float ANIM_TIME = 0.5f;

    List<int> tweenIds = new List<int>();

    public void StartShine()
    {
        // A new start replaces the running chain, so one coin never shines twice over.
        foreach (int id in tweenIds)
        {
            LeanTween.cancel(id);
        }
        tweenIds.Clear();
        // First shine after 2.5 to 4.5 s; Random.Range with ints excludes 10.
        tweenIds.Add(LeanTween.delayedCall(Random.Range(5, 10) * ANIM_TIME, CoinShine).id);
    }

    private void CoinShine()
    {
        // The tweens of the last shine have ended by now.
        tweenIds.Clear();
        tweenIds.Add(LeanTween.alpha(_shine.rectTransform, 1, ANIM_TIME).setEase(LeanTweenType.easeInCubic).id);

        tweenIds.Add(LeanTween.delayedCall(ANIM_TIME, () => 
        {
            LeanTween.alpha(_shine.rectTransform, 0, ANIM_TIME).setEase(LeanTweenType.easeInCubic);
        }).id);

        // Reschedules itself, so the shine repeats until the object is destroyed.
        tweenIds.Add(LeanTween.delayedCall(Random.Range(5, 10) * ANIM_TIME, CoinShine).id);
    }

    private void OnDestroy()
    {
        foreach(int id in tweenIds)
        {
            LeanTween.cancel(id);
        }
    }
}
