/*
 * Totem prize reveal. Show grants the prize at once, sets the icon and amount label, then slides
 * the panel in. AnimOnClose flies the prize image along a curved path and closes the panel when
 * that flight ends. Close puts the image back at its layout position once the slide-out finishes.
 * Reward sizes come from the totem section of the server config, which has small and big amounts
 * for boosters, lives, spins and coins.
 */
using Bravinor;
using UnityEngine;
using UnityEngine.UI;

public class TotemPrizePopup : PopupBase
{
    [SerializeField]
    private Image prizeImage;

    [SerializeField]
    private Text amountText;

    [SerializeField]
    private Sprite reverseSprite;
    [SerializeField]
    private Sprite magnetSprite;
    [SerializeField]
    private Sprite hammerSprite;
    [SerializeField]
    private Sprite shuffleSprite;
    [SerializeField]
    private Sprite livesSprite;
    [SerializeField]
    private Sprite livesUnlimSprite;
    [SerializeField]
    private Sprite totemSprite;
    [SerializeField]
    private Sprite coinsSprite;

    /// <summary>
    /// Layout position captured in Show and restored after each close, because AnimOnClose moves
    /// the image.
    /// </summary>
    private Vector2 imagePos;

    public void Show(PrizeLevel prize)
    {
        SetDataAccordingPrize(prize);
        // Captured after the sprite is set and before Appear starts the slide.
        imagePos = prizeImage.rectTransform.anchoredPosition;
        Appear();
    }

    public void AnimOnClose() {
        var startPos = prizeImage.transform.position;

        // Four world-space points: the start, two control points 3 units above it, and the end at
        // (0, -8, 0). LeanTween treats a four-point array as one Bezier segment.
        var path = new Vector3[]
        {
            startPos,
            new Vector3(startPos.x, startPos.y + 3f, startPos.z),
            new Vector3(startPos.x, startPos.y + 3f, startPos.z),
            new Vector3(0f, -8f, 0f)
        };

        // The coin sound plays when the image reaches the end point.
        LeanTween.move(prizeImage.gameObject, path, 0.75f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => {
            Singleton<AudioController>.Instance.PlaySound(SoundType.GetCoin);
        });

        // The delay matches the 0.75 s flight, so the slide-out starts as the image lands.
        LeanTween.delayedCall(0.75f, Close);
    }

    public void Close()
    {
        // Restoring in the deactivate callback happens after the slide-out, so the image is not
        // seen jumping back.
        Disappear(() => {
            prizeImage.rectTransform.anchoredPosition = imagePos;
        });
    }

    /// <summary>
    /// Grants the reward here rather than on close, so opening the popup is enough to receive it.
    /// Each case adds its configured amount and shows it. For example, SmallCoins adds
    /// SmallCoinsReward to CoinsCount and shows that same number.
    /// </summary>
    private void SetDataAccordingPrize(PrizeLevel prize)
    {
        var config = Singleton<ServerConfig>.Instance.Config.Totems;
        var resultText = string.Empty;

        switch (prize)
        {
            case PrizeLevel.SmallReverse:
                prizeImage.sprite = reverseSprite;
                PlayerData.Instance.ReverseBonusCount += config.SmallBoosterReward;
                resultText = config.SmallBoosterReward.ToString();
                break;
            case PrizeLevel.SmallMagnet:
                prizeImage.sprite = magnetSprite;
                PlayerData.Instance.MagnetBonusCount += config.SmallBoosterReward;
                resultText = config.SmallBoosterReward.ToString();
                break;
            case PrizeLevel.SmallHammer:
                prizeImage.sprite = hammerSprite;
                PlayerData.Instance.HammerBonusCount += config.SmallBoosterReward;
                resultText = config.SmallBoosterReward.ToString();
                break;
            case PrizeLevel.SmallShuffle:
                prizeImage.sprite = shuffleSprite;
                PlayerData.Instance.ShuffleBonusCount += config.SmallBoosterReward;
                resultText = config.SmallBoosterReward.ToString();
                break;
            case PrizeLevel.SmallLives:
                prizeImage.sprite = livesSprite;
                // Small lives are added as a count through LivesController, while the big lives
                // prize enables unlimited lives instead.
                LivesController.Instance.WinLives(config.SmallLivesReward);
                resultText = config.SmallLivesReward.ToString();
                break;
            case PrizeLevel.SmallSpins:
                prizeImage.sprite = totemSprite;
                PlayerData.Instance.SpinsCount += config.SmallSpinsReward;
                resultText = config.SmallSpinsReward.ToString();
                break;
            case PrizeLevel.SmallCoins:
                prizeImage.sprite = coinsSprite;
                PlayerData.Instance.CoinsCount += config.SmallCoinsReward;
                resultText = config.SmallCoinsReward.ToString();
                break;
            case PrizeLevel.LotsOfReverse:
                prizeImage.sprite = reverseSprite;
                PlayerData.Instance.ReverseBonusCount += config.BigBoosterReward;
                resultText = config.BigBoosterReward.ToString();
                break;
            case PrizeLevel.LotsOfMagnet:
                prizeImage.sprite = magnetSprite;
                PlayerData.Instance.MagnetBonusCount += config.BigBoosterReward;
                resultText = config.BigBoosterReward.ToString();
                break;
            case PrizeLevel.LotsOfHammer:
                prizeImage.sprite = hammerSprite;
                PlayerData.Instance.HammerBonusCount += config.BigBoosterReward;
                resultText = config.BigBoosterReward.ToString();
                break;
            case PrizeLevel.LotsOfShuffle:
                prizeImage.sprite = shuffleSprite;
                PlayerData.Instance.ShuffleBonusCount += config.BigBoosterReward;
                resultText = config.BigBoosterReward.ToString();
                break;
            case PrizeLevel.LotsOfLives:
                prizeImage.sprite = livesUnlimSprite;
                var seconds = config.BigLivesReward;
                LivesController.Instance.EnableUnlimitedLives(seconds);
                // BigLivesReward is treated as seconds of unlimited lives, and the label shows it
                // as a short duration rather than a count.
                resultText = TimeFormatter.GetShortFormattedTime(seconds);
                break;
            case PrizeLevel.LotsOfSpins:
                prizeImage.sprite = totemSprite;
                PlayerData.Instance.SpinsCount += config.BigSpinsReward;
                resultText = config.BigSpinsReward.ToString();
                break;
            case PrizeLevel.LotsOfCoins:
                prizeImage.sprite = coinsSprite;
                PlayerData.Instance.CoinsCount += config.BigCoinsReward;
                resultText = config.BigCoinsReward.ToString();
                break;
            // An unknown prize grants nothing and shows the coins icon with an empty amount.
            default:
                prizeImage.sprite = coinsSprite;
                break;
        }

        amountText.text = resultText;
    }
}
