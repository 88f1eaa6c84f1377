using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J37 to J39: what persists across runs, and the catalogue's queries.</summary>
    public class PersistenceTests : GameTest
    {
        [Fact]
        public void J37_PlayerDataPersistsAcrossRuns()
        {
            BootToMainMenu();
            var data = PlayerData.Instance;
            data.CoinsCount = 321;
            data.SpinsCount = 7;
            data.CrystalsCount = 2;
            data.MagnetBonusCount = 4;
            data.IsNotificationsEnabled = false;
            data.SoundActive = false;
            data.ZoomActive = false;
            Player.Program.Stop();

            BootToMainMenu();
            data = PlayerData.Instance;
            Assert.Equal(321, data.CoinsCount);
            Assert.Equal(7, data.SpinsCount);
            Assert.Equal(2, data.CrystalsCount);
            Assert.Equal(4, data.MagnetBonusCount);
            Assert.False(data.IsNotificationsEnabled);
            Assert.False(data.SoundActive);
            Assert.False(data.ZoomActive);
            Assert.Equal(121, PlayerPrefs.GetInt("CoinsDelta"));
            Assert.Equal(4, PlayerPrefs.GetInt("MBD"));
            NoErrors();
        }

        [Fact]
        public void J38_ProgressPersistsAndClearProgressEmptiesIt()
        {
            BootToMainMenu();
            GameStateManager.Instance.SetLevelCompleted("epi0_lev0");
            GameStateManager.Instance.SetLevelCompleted("epi0_lev1");
            PlayerPrefs.SetInt("BestResult_epi0_lev1", 2000);
            var saved = PlayerPrefs.GetString("GameState");
            Assert.Equal("{\"LevelsCompleted\":[{\"id\":\"epi0_lev0\"},{\"id\":\"epi0_lev1\"}]}", BinarySerializer.Deserialize<string>(saved));

            BootToMainMenu();
            Assert.True(GameStateManager.Instance.IsCompleted("epi0_lev1"));
            Assert.Equal(3, GameStateManager.Instance.EpisodeStars[0]);

            BootToMainMenu();
            GameStateManager.Instance.ClearProgress();
            RunUntil(() => Scene("Main"), "the main menu");
            Assert.Empty(GameStateManager.Instance.CompletedLevels);
            Assert.False(PlayerPrefs.HasKey("GameState"));
            BootToMainMenu();
            Assert.False(GameStateManager.Instance.IsCompleted("epi0_lev1"));
            NoErrors();
        }

        [Fact]
        public void J39_CatalogueQueries()
        {
            BootToMainMenu();
            var storage = LevelsStorage.Instance;
            Assert.Equal(18, storage.EpisodeCount);
            Assert.Equal("epi1_lev8", storage.GetLevelId(1, 8));
            Assert.Equal(8, storage.LevelCountNoHidden(1));
            Assert.Equal(5, storage.GetFakeIndex(1, 6));
            Assert.Equal(6, storage.GetFakeIndex(1, 8));
            Assert.Equal(0, storage.GetFakeIndex(11, 1));
            for (int i = 0; i < 3; i++) { GameStateManager.Instance.SetLevelCompleted("epi0_lev" + i); PlayerPrefs.SetInt("BestResult_epi0_lev" + i, 1000); }
            Assert.Equal(6, storage.GetEpisodeStars(0));
            Assert.Equal(3, storage.CompletedLevelCount(0));
            Assert.Equal(5, storage.GetNextUncompletedChestIndex(0, 3));
            Assert.Equal(9, storage.GetNextUncompletedMap(0, 3));
            Assert.Equal(2, storage.GetNextUncompletedQuest(17, 0));
            Assert.Equal("epi0_lev3", storage.GetLastCompletedLevel());
            Assert.True(storage.IsQuestEpisode(13));
            Assert.Equal(4, storage.GetPackEpisodeIndex(14));
        }

        [Fact]
        public void DateTimeKeysRoundTripAndClear()
        {
            BootToMainMenu();
            var when = new DateTime(2026, 3, 4, 5, 6, 7, 890);
            Assert.Equal(DateTime.MinValue, PlayerPrefsUtils.GetDateTime("Test"));
            PlayerPrefsUtils.SetDateTime("Test", when);
            Assert.True(PlayerPrefsUtils.HasDateTime("Test"));
            Assert.Equal(when, PlayerPrefsUtils.GetDateTime("Test"));
            PlayerPrefsUtils.DeleteDateTime("Test");
            Assert.False(PlayerPrefsUtils.HasDateTime("Test"));
        }
    }
}
