using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J16, J17, J34 to J36: starter pack, offers, lives, the lives popup and the shop.</summary>
    public class EconomyTests : GameplayTest
    {
        static string Message => Private<Text>(Any<PopUp>(), "messageText").text;

        [Fact]
        public void J16_StarterPackShowsCountsDownAndIsRefusedUnpaid()
        {
            _ = Server;
            PlayerPrefs.SetInt("MapPieceState_Map17", (int)AddContentState.PopupShown);
            OpenMap();
            Assert.Equal(WindowName.STARTER_PACK_PANEL, Window);
            Assert.True(PlayerPrefsUtils.HasDateTime("StarterPackShown"));
            var countdown = Any<StarterPackPopup>().GetComponentInChildren<StarterPackCountdown>();
            Assert.StartsWith("23h 59m", Private<Text>(countdown, "textToSet").text);
            Any<StarterPackPopup>().OnBuyClick();
            Run(2);
            Assert.Equal(WindowName.MESSAGE_POPUP, Window);
            Assert.Equal("The purchase failed.", Message);
            Assert.Equal(0, PlayerPrefs.GetInt("StarterPackPurchased"));

            PlayerPrefsUtils.SetDateTime("StarterPackShown", DateTime.Now.AddDays(-2));
            OpenMap();
            Assert.Equal(WindowName.STARTER_PACK_PANEL, Window);
            Assert.Equal(1, PlayerPrefs.GetInt("StarterPackLastChance"));
            NoErrors();
        }

        [Fact]
        public void J17_OfferNoticesAndCrystalPopups()
        {
            BootToMainMenu();
            PlayerData.Instance.EnableCrystalBonusTime(600);
            PlayerData.Instance.CrystalsCount = 2;
            OpenMap();
            Assert.Equal(WindowName.OFFER_PANEL, Window);
            Assert.Equal(1, PlayerPrefs.GetInt("BonusTimeCrystalShown"));
            Any<OfferPopup>().OnCloseClick();
            Run(1);
            var crystals = Any<MapCrystalsContainer>();
            crystals.ShowContinueCrystalPopup();
            Run(1);
            Assert.Equal("Use a crystal to continue a level.", Message);

            PlayerPrefs.SetInt("OfferLevelsCount" + OfferType.GetThreeStars, ServerConfig.Instance.Config.ThreeStarsOffer.LevelsToComplete);
            PlayerPrefs.SetInt("EditorMode", 1);
            PlayerPrefs.SetInt("SelectedEpisode", 0);
            PlayerPrefs.SetInt("SelectedLevel", 1);
            Launch();
            RunUntil(() => Window == WindowName.OFFER_PANEL, "the double reward offer");
            Assert.False(Game.GameStarted);
            Any<OfferPopup>().OnCloseClick();
            WaitForPlay();
            Assert.True(PlayerData.Instance.CrystalDoubleRewardActive);
            NoErrors();
        }

        [Fact]
        public void J34_LivesRegenerateCatchUpAndGoUnlimited()
        {
            PlayerPrefs.SetString("server_config", "{\"Common\":{\"OneLiveTime\":1}}");
            BootToMainMenu();
            LivesController.Instance.ReduceLives();
            Assert.Equal(4, LivesController.Instance.LivesCount);
            Thread.Sleep(1100);
            Run(1);
            Assert.Equal(5, LivesController.Instance.LivesCount);

            PlayerPrefs.DeleteKey("server_config");
            LivesController.Instance.DeveloperLives(1);
            PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.Now.AddSeconds(-2.5 * new ServerConfig.CommonSettingsDO().OneLiveTime));
            BootToMainMenu();
            Assert.Equal(3, LivesController.Instance.LivesCount);

            LivesController.Instance.EnableUnlimitedLives(3600);
            LivesController.Instance.ReduceLives();
            Assert.True(LivesController.Instance.IsLivesUnlimited);
            Assert.Equal(5, LivesController.Instance.LivesCount);
            NoErrors();
        }

    }
}
namespace Game.Tests
{
    public class LivesAndShopTests : GameplayTest
    {
        void OpenLevelsWithLives(int lives)
        {
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            BootToMainMenu();
            LivesController.Instance.DeveloperLives(lives);
            Find<MainMenu>().OnPlayClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(2);
            LevelsWindow.Instance.OnBuyLivesButtonClick();
            Run(1);
            Assert.Equal(WindowName.BUY_LIVES_PANEL, Window);
        }

        static string Message => Private<Text>(All<PopUp>().First(p => p.gameObject.activeSelf), "messageText").text;

        [Fact]
        public void J35_LivesPopupRefillsSellsUnlimitedAndGivesAVideoLife()
        {
            OpenLevelsWithLives(2);
            var popup = Any<LivesBuy>();
            int coins = PlayerData.Instance.CoinsCount;
            popup.OnRefillButtonClick();
            Run(2);
            Assert.Equal(5, LivesController.Instance.LivesCount);
            Assert.Equal(coins - 3 * ServerConfig.Instance.Config.Prices.LivesCost, PlayerData.Instance.CoinsCount);

            popup.OnUnlimButtonClick(0);
            Run(1);
            Assert.Equal(WindowName.SHOP_WINDOW_FROM_LEVEL, Window);

            PlayerData.Instance.CoinsCount = 1000;
            OpenLevelsWithLives(3);
            PlayerPrefsUtils.SetDateTime("LivesStartTime", DateTime.Now.AddSeconds(-ServerConfig.Instance.Config.Common.OneLiveTime - 1));
            Run(1); // a life comes in while the popup is open, and one is still missing
            Assert.Equal(4, LivesController.Instance.LivesCount);
            Assert.True(Private<GameObject>(Any<LivesBuy>(), "buttonsContainer").activeSelf);
            Any<LivesBuy>().OnUnlimButtonClick(0);
            Assert.True(LivesController.Instance.IsLivesUnlimited);
            Assert.Equal(1000 - ServerConfig.Instance.Config.Prices.UnlimitedLivesCost[0], PlayerData.Instance.CoinsCount);
            NoErrors();
        }

        [Fact]
        public void J35_VideoLifeAndZeroLivesTutorial()
        {
            _ = Server;
            PlayerPrefs.SetInt("LivesWasRestored", 1);
            OpenLevelsWithLives(3);
            Any<LivesBuy>().ShowRewardedAd();
            Run(1);
            Assert.Equal(4, LivesController.Instance.LivesCount);
            Assert.Equal(0, PlayerPrefs.GetInt("LivesWasRestored"));

            OpenLevelsWithLives(0);
            Run(1);
            Assert.True(Any<TutorialLives>().gameObject.activeSelf);
            int coins = PlayerData.Instance.CoinsCount;
            Any<LivesBuy>().OnRefillButtonClick();
            Run(2);
            Assert.Equal(5, LivesController.Instance.LivesCount);
            Assert.Equal(coins, PlayerData.Instance.CoinsCount);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeLives"));
            NoErrors();
        }

        void OpenShop()
        {
            OpenMap();
            MapWindow.Instance.OnShopButtonClick();
            RunUntil(() => Scene("Shop") && ShopWindow.Instance != null, "the shop");
            Run(2);
        }

        static void Buy(int pack) => All<ShopItem>()[pack - 1].GetComponentsInChildren<Button>(true).First().onClick.Invoke();

        [Fact]
        public void J36_ShopSellsCoinPacksOnlyWhenPaid()
        {
            _ = Server;
            OpenShop();
            int coins = PlayerData.Instance.CoinsCount;
            Buy(1);
            Run(1);
            Assert.Equal("The purchase failed.", Message);
            Assert.Equal(coins, PlayerData.Instance.CoinsCount);

            var paid = typeof(UnityEngine.Purchasing.ProductType).Assembly.GetType("UnityEngine.Purchasing.Store").GetField("Paid", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            paid.SetValue(null, true);
            OfferController.Instance.developerShopOfferActive = true;
            ShopWindow.Instance.OnEnableOffer();
            Buy(2);
            Run(1);
            Assert.Equal(coins + ServerConfig.Instance.Config.Shop.CoinsPack2 * ServerConfig.Instance.Config.Shop.CoinsOfferMultiplier, PlayerData.Instance.CoinsCount);
            Assert.Equal("Thank you for your purchase!", Message);
            Assert.True(PlayerData.Instance.IsDisabledAds);
            Assert.False(OfferController.Instance.ShopOfferActive());
            Assert.True(Server.Purchases.Count == 1);

            Buy(1);
            Run(1);
            Assert.Equal(coins + ServerConfig.Instance.Config.Shop.CoinsPack2 * 2 + ServerConfig.Instance.Config.Shop.CoinsPack1, PlayerData.Instance.CoinsCount);
            NoErrors();
        }

        [Fact]
        public void J36_FreeCoinsRestoreAndLeavingReturnsToTheCaller()
        {
            PlayerPrefs.SetInt("ShopCoinsCount_", 2);
            OpenShop();
            var free = ShopWindow.Instance.GetComponentsInChildren<ShopCoinRemove>().Where(c => c.transform.parent.name == "coinsContainer").ToList();
            Assert.Equal(3, free.Count);
            int coins = PlayerData.Instance.CoinsCount;
            Engine.SendMessage(free[0].gameObject, "OnMouseDown");
            Engine.SendMessage(free[0].gameObject, "OnMouseDown"); // a second tap while it flies
            Run(2);
            Assert.Equal(coins + 1, PlayerData.Instance.CoinsCount);
            Assert.Equal(2, PlayerPrefs.GetInt("ShopCoinsCount_"));
            ShopManager.Instance.RestorePurchases();
            ShopWindow.Instance.OnExitButtonClick();
            Run(2);
            Assert.False(Scene("Shop"));
            Assert.Equal(WindowName.MAP_WINDOW, Window);
            NoErrors();
        }
    }
}
