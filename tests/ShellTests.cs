using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J01 to J09, J46: the boot, the main menu and its popups, the back key, the focus routes, audio, links and the developer panel.</summary>
    public class ShellTests : GameplayTest
    {
        [Fact]
        public void J01_BootReachesMainMenu()
        {
            var menu = BootToMainMenu();
            Assert.NotNull(menu);
            Assert.Equal(WindowName.MAIN_WINDOW, Window);
            Assert.Equal("DontDestroyOnLoad", Find<Preload>().gameObject.scene.name);
            Assert.Equal("en", SmartLocalization.LanguageManager.Instance.CurrentLanguage);
            Assert.True(Logged("[scene] Main loaded"));
            Assert.True(Logged("FLURRY: Event Common.Launch"));
            NoErrors();
        }

        [Fact]
        public void J02_PlayOpensLevelsOrTheMap()
        {
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Levels"), "the levels");
            PlayerPrefs.SetInt("MapActivated", 1);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Map"), "the map");
            NoErrors();
        }

        [Fact]
        public void J03_SettingsNotificationsSyncAndContact()
        {
            BootToMainMenu().OnSettingsButtonClick();
            Run(1);
            var settings = Any<SettingsPopup>();
            Assert.Equal(WindowName.SETTINGS_WINDOW, Window);
            Assert.Equal("Settings", Private<Text>(settings, "_titleText").text);
            var notifications = Private<Toggle>(settings, "_notificationToggle");
            notifications.isOn = false;
            settings.OnNotificationToggleClick(false);
            Assert.Equal(0, PlayerPrefs.GetInt("SendNotifications"));
            var sync = Private<Toggle>(settings, "_synchronizeToggle");
            sync.isOn = true;
            settings.OnSyncToggleClick(true);
            Run(1);
            Assert.Equal(WindowName.MESSAGE_POPUP, Window);
            settings.OnContactWithUsButtonClick();
            Assert.True(Logged("Opened Mail Client with recepient  support@studio.example"));
            NoErrors();
        }

        [Fact]
        public void J04_AboutShowsTheVersionAndCloses()
        {
            var menu = BootToMainMenu();
            menu.OpenAbout();
            Run(1);
            var about = Any<AboutPopup>();
            Assert.Equal(WindowName.ABOUT_PANEL, Window);
            Assert.StartsWith("Version 1.0", Private<Text>(about, "_messageText").text);
            about.OnCloseButtonClick();
            Run(1);
            Assert.False(about.gameObject.activeSelf);
            Assert.Equal(WindowName.MAIN_WINDOW, Window);
            NoErrors();
        }

        [Fact]
        public void J05_BackKeyClosesTheCurrentWindowAndQuitsFromTheMenu()
        {
            var menu = BootToMainMenu();
            menu.OpenAbout();
            Run(1);
            Back();
            Assert.False(Any<AboutPopup>().gameObject.activeSelf);
            menu.OnSettingsButtonClick();
            Run(1);
            Back();
            Assert.False(Any<SettingsPopup>().gameObject.activeSelf);
            Assert.Equal(WindowName.MAIN_WINDOW, Window);

            StartLevel(0, 1);
            Back();
            Assert.Equal(WindowName.PAUSE_WINDOW, Window);
            Back();
            Assert.Equal(WindowName.GAME_WINDOW, Window);
            Assert.False(GameWindow.Instance.IsPaused);
            Booster();
            Run(1);
            Assert.Equal(WindowName.BUY_BOOSTERS_PANEL, Window);
            Back();
            Assert.Equal(WindowName.GAME_WINDOW, Window);

            Complete(0, 6);
            LevelsStorage.Instance.GetChestForIndex(0, 5).State = AddContentState.Found;
            OpenLevels(0);
            Back();
            Back(); // while the prize flies
            Run(5);
            Assert.Equal(6, PlayerData.Instance.ReverseBonusCount);
            Assert.False(Any<AdvancedInfoPopup>().gameObject.activeSelf);

            OpenMap("Map8");
            TapPiece("Map8");
            Back();
            Assert.False(Any<AdvancedInfoPopup>().gameObject.activeSelf);
            Assert.Equal(WindowName.MAP_WINDOW, Window);

            PlayerPrefs.SetInt("MapPieceState_Map12", (int)AddContentState.PopupShown);
            PlayerPrefs.SetInt("TutorialTypeTotems", 1);
            menu = BootToMainMenu();
            GameStateManager.Instance.isTotemEpisode = true; // as after a totem level
            menu.OnPlayClick();
            RunUntil(() => Scene("Map") && Window == WindowName.TOTEMS_PANEL, "the totems panel");
            Run(3);
            Back();
            Run(1);
            Assert.False(Any<Totems>().gameObject.activeSelf);
            Assert.True(Scene("Map"));

            BootToMainMenu();
            Back();
            Assert.True(Engine.QuitRequested);
            NoErrors();
        }

        static void Booster() => BoostersController.Instance.boosters.OfType<ReverseButton>().Single().button.onClick.Invoke();

        [Fact]
        public void J06_FocusAfterALongAbsenceResetsToTheMap()
        {
            OpenMap();
            Piece("Map24").OnPointerDown(null);
            RunUntil(() => Scene("Levels") && Window == WindowName.LEVEL_WINDOW, "the levels");
            Engine.SendToAll("OnApplicationFocus", false);
            PlayerPrefsUtils.SetDateTime("TimeUserLeftGame", DateTime.UtcNow.AddHours(-5));
            Engine.SendToAll("OnApplicationFocus", true);
            RunUntil(() => Scene("Map"), "the reset to the map");
            Assert.False(PlayerPrefsUtils.HasDateTime("TimeUserLeftGame"));
            NoErrors();
        }

        /// <summary>The notification that a device reports as having opened the app; on this platform none does.</summary>
        class LaunchNotification : BraviNor.IPUNotificationsModuleImpl
        {
            public int Id;
            public void RegisterForNotifications() { }
            public void ScheduleNotification(int notificationId, long delay, string title, string message) { }
            public void CancelNotification(int notificationId) { }
            public void CancelAllNotifications(System.Collections.Generic.List<int> possibleNotificationIds) { }
            public int GetStartedNotificationId() => Id;
        }

        [Fact]
        public void J06_LaunchNotificationsOpenLevelsShopOrMap()
        {
            OpenMap();
            var launch = new LaunchNotification();
            typeof(BraviNor.PUNotificationsModule).GetField("notificationsModuleImpl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(BraviNor.PlatformUtils.Notifications, launch);
            foreach (var (id, scene) in new[] { (1000, "Levels"), (2000, "Shop"), (3000, "Map") })
            {
                launch.Id = id;
                Engine.SendToAll("OnApplicationFocus", false);
                Engine.SendToAll("OnApplicationFocus", true);
                RunUntil(() => Scene(scene), scene);
                Run(2);
            }
            NoErrors();
        }

        [Fact]
        public void J07_SoundAndMusicToggles()
        {
            BootToMainMenu().OnSettingsButtonClick();
            Run(1);
            Any<SoundButton>().toggle.isOn = false;
            Any<MusicButton>().toggle.isOn = false;
            Assert.False(PlayerData.Instance.SoundActive);
            Assert.Equal(0, PlayerPrefs.GetInt("MusicEnableKey"));
            Assert.Equal(0, PlayerPrefs.GetInt("SoundEnableKey"));
            BootToMainMenu().OnSettingsButtonClick();
            Run(1);
            Assert.False(AudioController.Instance.GetOn(true));
            Assert.False(Any<MusicButton>().toggle.isOn);
            Any<SoundButton>().toggle.isOn = true;
            Assert.True(PlayerData.Instance.SoundActive);
            NoErrors();
        }

        [Fact]
        public void J08_LinksOpenTheirPages()
        {
            var menu = BootToMainMenu();
            menu.OnFacebookButtonClick();
            menu.OnTweeterButtonClick();
            Assert.True(Logged("[app] OpenURL http://facebook.com/example.studio"));
            Assert.True(Logged("[app] OpenURL http://twitter.com/example_studio"));
            Assert.True(SyncController.Instance.BlockNextFullUpdate);
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            menu.OnPlayClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            LevelsWindow.Instance.rateGamePopup.RateGame();
            Assert.True(Logged("[app] OpenURL market://details?id=com.dorrotra.gems.google.free"));
            NoErrors();
        }

        [Fact]
        public void J09_SecretLettersAndDeveloperCheats()
        {
            var menu = BootToMainMenu();
            Assert.False(menu.developerButton.activeSelf);
            menu.OnSecretLetterClick(1);
            menu.OnSecretLetterClick(2);
            menu.OnSecretLetterClick(3);
            Assert.True(BuildTypeSettings.Instance.developerBuild);
            Assert.True(menu.developerButton.activeSelf);

            menu.OnDeveloperPanelButtonClick();
            var panel = Any<DeveloperPanel>();
            Assert.True(panel.gameObject.activeSelf);
            int coins = PlayerData.Instance.CoinsCount;
            panel.OnCoins3ButtonClick();
            panel.OnMagnetButtonClick(1);
            panel.OnTotemSpinAdd();
            panel.OnLivesClearButtonClick();
            Assert.Equal(coins + 100, PlayerData.Instance.CoinsCount);
            Assert.Equal(5, PlayerData.Instance.MagnetBonusCount);
            Assert.Equal(6, PlayerData.Instance.SpinsCount);
            Assert.Equal(0, LivesController.Instance.LivesCount);
            panel._selectedEpisode = 0;
            panel.OnStarsLevelsButtonClick(3);
            Assert.True(LevelsStorage.Instance.IsEpisodeCompleted(0));
            panel.OnResetProgressClick();
            RunUntil(() => Scene("Main"), "the main menu");
            Assert.Empty(GameStateManager.Instance.CompletedLevels);

            StartLevel(0, 1);
            GameWindow.Instance.OnDeveloperButtonClick();
            Any<DeveloperPanel>().OnStarButtonClick(3);
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            NoErrors();
        }
    }
}
