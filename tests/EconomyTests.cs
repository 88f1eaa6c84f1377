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
        void OpenMap()
        {
            PlayerPrefs.SetInt("MapActivated", 1);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Map") && MapWindow.Instance != null, "the map");
            Run(3);
        }

        static string Message => ((Text)typeof(PopUp).GetField("messageText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Any<PopUp>())).text;

        [Fact]
        public void J16_StarterPackShowsCountsDownAndIsRefusedUnpaid()
        {
            _ = Server;
            PlayerPrefs.SetInt("MapPieceState_Map17", (int)AddContentState.PopupShown);
            OpenMap();
            Assert.Equal(WindowName.STARTER_PACK_PANEL, Window);
            Assert.True(PlayerPrefsUtils.HasDateTime("StarterPackShown"));
            var countdown = Any<StarterPackPopup>().GetComponentInChildren<StarterPackCountdown>();
            Assert.StartsWith("23h 59m", ((Text)typeof(StarterPackCountdown).GetField("textToSet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(countdown)).text);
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
            Assert.True(PlayerData.Instance.CrystaDoubleRewardActive);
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
