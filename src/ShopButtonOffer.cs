/*
 * Shows a pulsing offer badge on the shop button while the shop offer is active, and stops and
 * hides it when the button is disabled.
 */
using UnityEngine;

public class ShopButtonOffer : MonoBehaviour
{
  [SerializeField]
	private RectTransform offerImage;

  private void OnEnable()
	{
    if (OfferController.Instance.ShopOfferActive())
      Animate();
  }

  private void OnDisable()
  {
    LeanTween.cancel(offerImage.gameObject);
    offerImage.gameObject.SetActive(false);
  }

  private void Animate()
  {
    offerImage.gameObject.SetActive(true);
    LeanTween.alpha(offerImage, 1, 1).setLoopPingPong().setEase(LeanTweenType.easeOutExpo);
  }
}
