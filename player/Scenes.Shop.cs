// The Shop scene: the coin packs (each with its offer variant), the free coins, the starter pack and the
// offer popups.
using UnityEngine;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        static void BuildShop()
        {
            var canvas = Add<Canvas>("ShopCanvas").gameObject;
            var shop = canvas.Add<ShopWindow>().Hidden("waitPanel");
            for (int pack = 1; pack <= 5; pack++)
            {
                var item = (InAppController.InAppItem)pack;
                Add<ShopItem>("ShopItem" + pack, canvas).Hidden("amountOfferContainer").Set("item", item).Set("itemOfferCoins", (InAppController.InAppItem)(pack * 10 + 1));
            }
            var coin = Coin();
            coin.Add<ShopCoinShine>();
            shop.Set("coinPrefab", coin);
            shop.starterPackPopup = StarterPack(canvas);
            shop.Set("starterPackButton", Add<StarterPackCountdown>("StarterPackButton", canvas).gameObject);
            shop.Set("_offerPopup", OfferPopup(canvas));
            shop._messagePopup = Add<PopUp>("PopUp", canvas, false);
            shop.Set("_developerPanel", Add<DeveloperPanel>("DeveloperPanel", canvas, false));
        }
    }
}
