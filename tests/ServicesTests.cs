using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J41 to J44, J48, J49: sync, analytics, ads, notifications, build flavour and the banner.</summary>
    public class ServicesTests : GameplayTest
    {
        static void EnableSync()
        {
            var menu = Find<MainMenu>();
            menu.OnSettingsButtonClick();
            Run(1);
            var settings = Any<SettingsPopup>();
            var toggle = Private<UnityEngine.UI.Toggle>(settings, "_synchronizeToggle");
            toggle.isOn = true;
            settings.OnSyncToggleClick(true);
            Run(1);
            Any<PopUp>().OkPress();
            Run(3);
        }

        [Fact]
        public void J41_SyncUploadsProgressAndASecondDeviceDownloadsIt()
        {
            _ = Server;
            Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "player-1");
            BootToMainMenu();
            foreach (var id in new[] { "epi0_lev0", "epi0_lev1" }) { GameStateManager.Instance.SetLevelCompleted(id); PlayerPrefs.SetInt("BestResult_" + id, 1500); }
            PlayerData.Instance.CoinsCount = 500;
            PlayerPrefs.SetInt("MapPieceState_Map23", (int)AddContentState.ShownOnMap);
            PlayerPrefs.SetInt("TutorialTypeFirst", 1);
            PlayerPrefs.SetInt("MapActivated", 1);
            PlayerPrefs.SetInt("ChestState_Chest_Epi0", (int)AddContentState.Received);
            PlayerPrefs.SetInt("QuestState_Quest_Epi17", (int)AddContentState.Received);
            EnableSync();
            Assert.True(SyncController.Instance.IsSyncEnabled);
            Assert.True(Logged("Upload progress, response"));
            StartLevel(0, 2); // relaunched, the sign-in kept
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Run(3);
            Assert.Equal(1, PlayerPrefs.GetInt("sync"));
            int coins = PlayerData.Instance.CoinsCount;

            var deviceB = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerPrefs.Save();
                Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", deviceB);
                BootToMainMenu();
                Assert.False(GameStateManager.Instance.IsCompleted("epi0_lev1"));
                EnableSync();
                Assert.True(GameStateManager.Instance.IsCompleted("epi0_lev1"));
                Assert.True(GameStateManager.Instance.IsCompleted("epi0_lev2"));
                Assert.Equal(1500, PlayerPrefs.GetInt("BestResult_epi0_lev1"));
                Assert.Equal(coins, PlayerData.Instance.CoinsCount);
                Assert.Equal((int)AddContentState.ShownOnMap, PlayerPrefs.GetInt("MapPieceState_Map23"));
                Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeFirst"));
                Assert.Equal(1, PlayerPrefs.GetInt("MapActivated"));
                Assert.Equal((int)AddContentState.Received, PlayerPrefs.GetInt("ChestState_Chest_Epi0"));
                Assert.Equal((int)AddContentState.Received, PlayerPrefs.GetInt("QuestState_Quest_Epi17"));
                Assert.False(PlayerPrefsUtils.HasDateTime("StarterPackShown"));

                PlayerData.Instance.MagnetBonusCount += 3;
                SyncController.Instance.SendHints();
                Run(1);
                SyncController.Instance.SendLevelCompleted("epi0_lev1");
                Run(1);
                NoErrors();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", PrefsDir);
                if (Directory.Exists(deviceB)) Directory.Delete(deviceB, true);
            }
            BootToMainMenu();
            EnableSync();
            Assert.Equal(3, PlayerData.Instance.MagnetBonusCount);
            NoErrors();
        }

        [Fact]
        public void J42_AnalyticsRecordsTheGamesEvents()
        {
            PlayerPrefs.SetInt("TutorialTypeStack", 0);
            StartLevel(0, 1);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Assert.True(Logged("GA: Event Progress.Level_1_2.1"));
            Assert.True(Logged("GA: Event Result.Level_1_2."));
            Assert.True(Logged("[firebase] event level_up level=2"));
            LivesController.Instance.DeveloperLives(1);
            LivesController.Instance.ReduceLives();
            Assert.True(Logged("FLURRY: Event Game.NoLives"));
            NoErrors();
        }

        [Fact]
        public void J43_InterstitialsAfterListedLevelsHaveNoAdAndVideosTakeTheNoAdBranch()
        {
            var config = JObject.Parse(Server.Config);
            config["Ads"]["FullscreenLevels"] = new JArray("epi0_lev1");
            Server.Config = config.ToString();
            StartLevel(0, 1);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Any<WinPanel>().OnRestartButtonClick();
            WaitForRestart();
            Assert.True(Logged("admob interstitial requested"));
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Any<WinPanel>().OnNextLevelButtonClick();
            RunUntil(() => Scene("Levels"), "the levels after the ad");

            bool? loaded = null;
            AdsController.Instance.ShowVideoAd((l, s) => loaded = l);
            Run(1);
            Assert.False(loaded);

            PlayerData.Instance.IsDisabledAds = true;
            StartLevel(0, 1);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Engine.Log.Clear();
            Any<WinPanel>().OnRestartButtonClick();
            WaitForRestart();
            Assert.False(Logged("interstitial requested"));
            NoErrors();
        }

        [Fact]
        public void J44_NotificationsAreScheduledOnPauseAndCancelledOnResume()
        {
            PlayerPrefs.SetInt("RegisteredForNotif", 1);
            BootToMainMenu();
            LivesController.Instance.DeveloperLives(0);
            Run(1);
            Engine.SendToAll("OnApplicationPause", true);
            var common = ServerConfig.Instance.Config.Common;
            var line = Engine.Log.Single(l => l.StartsWith("Scheduled notification with id 1000"));
            int delay = int.Parse(line.Split(" in ")[1].Split(' ')[0]);
            Assert.InRange(delay, common.OneLiveTime * common.NominalLives - 5, common.OneLiveTime * common.NominalLives);
            Engine.SendToAll("OnApplicationPause", false);
            Assert.True(Logged("Canceled all notifications"));

            OfferController.Instance.SetShownGetThreeStars();
            ServerConfig.Instance.Config.ThreeStarsOffer.NotificationTime1 = -1; // its first reminder turned off
            Engine.SendToAll("OnApplicationPause", true);
            Assert.False(Logged("Scheduled notification with id 3000"));
            Assert.True(Logged("Scheduled notification with id 3001"));
            Engine.SendToAll("OnApplicationPause", false);

            PlayerData.Instance.IsNotificationsEnabled = false;
            Engine.Log.Clear();
            Engine.SendToAll("OnApplicationPause", true);
            Player.Program.Stop();
            Assert.False(Logged("Scheduled notification"));
            NoErrors();
        }

        [Fact]
        public void J48_BuildFlavourPicksTheStoreSettings()
        {
            _ = Server;
            BootToMainMenu();
            Assert.IsType<GooglePlayConfig>(BuildConfigurator.Instance);
            Assert.Contains("/gp/", BuildConfigurator.Instance.Common.ServerConfigUrl);
            Find<BuildTypeSettings>().BuildType = BuildConfigurator.BuildType.Amazon;
            var instance = typeof(BuildConfigurator).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            instance.SetValue(null, null);
            Assert.IsType<AmazonConfig>(BuildConfigurator.Instance);
            Assert.Equal(BuildConfigurator.BuildType.Amazon, BuildConfigurator.Instance.CurrentBuildType);
            Assert.Contains("/amazon/", BuildConfigurator.Instance.Common.ServerConfigUrl);
            EnableSync();
            Assert.False(SyncController.Instance.IsSyncEnabled);
            Assert.False(Logged("Download progress"));
            instance.SetValue(null, null); // the next launch builds its own
        }

        [Fact]
        public void J49_RecommendationBannerShowsWhenEnabledAndRemembersTheClick()
        {
            var config = JObject.Parse(Server.Config);
            config["Recomendation"] = JObject.FromObject(new { Enabled = true, Delay = 0, Image = "banner.png", Link = "https://apps.example/app1", Id = "app1" });
            Server.Config = config.ToString();
            var png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
            png[19] = 64; png[23] = 32;
            Server.Files["banner.png"] = png;
            BootToMainMenu();
            var banner = Any<RecommendationBanner>();
            Assert.True(banner.gameObject.activeSelf);
            banner.OnBannerClick();
            Assert.True(Logged("[app] OpenURL https://apps.example/app1"));
            Assert.Equal(1, PlayerPrefs.GetInt("RecommendClicked_app1"));
            BootToMainMenu();
            Assert.False(Any<RecommendationBanner>().gameObject.activeSelf);
            NoErrors();
        }
    }
}
