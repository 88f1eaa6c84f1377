using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>J18 to J21: the level strip, starting a level, unlocking the next, and the strip's rewards.</summary>
    public class LevelsTests : GameplayTest
    {
        static GameObject Element(string name) => GameObject.Find(name);

        static void Tap(ScrollElement element)
        {
            element.OnPointerDown(new PointerEventData(null));
            element.OnPointerUp(new PointerEventData(null));
            Run(1);
        }

        [Fact]
        public void J18_StripShowsLevelsStarsLocksAndRewards()
        {
            BootToMainMenu();
            Complete(0, 3);
            PlayerPrefs.SetInt("BestResult_epi0_lev1", 1000);
            OpenLevels(0);
            var levels = Object.FindObjectsOfType<LevelElement>().ToDictionary(l => l.LevelNumber);
            Assert.Equal("Pack 1", Private<UnityEngine.UI.Text>(LevelsWindow.Instance, "_titleLabelEpisode").text);
            Assert.Equal(16, levels.Count);
            Assert.Equal(2, levels[1].GetComponentsInChildren<UnityEngine.UI.Image>(true).Count(i => i.enabled && i.gameObject.name.StartsWith("_starImage")));
            Assert.NotNull(Element("Chest Chest_Epi0"));
            Assert.NotNull(Element("Map Map12"));
            Assert.NotNull(Element("ThreeStarsChest Map23"));
            Tap(levels[5]);
            Assert.Equal(WindowName.LEVEL_WINDOW, Window);
            var content = Private<RectTransform>(LevelsWindow.Instance.levelScroll, "_contentRectTransform");
            Assert.NotEqual(0, content.anchoredPosition.x);

            Complete(1, 10);
            PlayerPrefs.SetInt("BestResult_epi1_lev8", 500); // the first level short of stars comes after two hidden ones
            OpenLevels(1);
            var scroll = LevelsWindow.Instance.levelScroll;
            var level8 = Object.FindObjectsOfType<LevelElement>().Single(l => l.LevelNumber == 8).transform;
            var elements = Private<List<Transform>>(scroll, "elemTransform");
            Assert.Equal(Private<List<float>>(scroll, "positions")[elements.IndexOf(level8)], Private<RectTransform>(scroll, "_contentRectTransform").anchoredPosition.x);
            NoErrors();
        }

        [Fact]
        public void J19_TapALevelStartsItOrAsksForLives()
        {
            BootToMainMenu();
            Complete(0, 2);
            OpenLevels(0);
            var level = Object.FindObjectsOfType<LevelElement>().Single(l => l.LevelNumber == 2);
            Tap(level);
            Assert.Equal(WindowName.START_LEVEL_PANEL, Window);
            Assert.True(Private<GameObject>(Any<StartLevelPopup>(), "stars").activeSelf);
            Assert.False(Private<GameObject>(Any<StartLevelPopup>(), "clocks").activeSelf);
            Any<StartLevelPopup>().OnGoButtonClick();
            WaitForPlay();
            Assert.Equal("epi0_lev2", Game.LevelId);

            LivesController.Instance.DeveloperLives(0);
            OpenLevels(0);
            Tap(Object.FindObjectsOfType<LevelElement>().Single(l => l.LevelNumber == 2));
            Assert.Equal(WindowName.BUY_LIVES_PANEL, Window);
            NoErrors();
        }

        [Fact]
        public void J20_WinUnlocksTheNextLevelAndAsksForARatingAtItsLevel()
        {
            PlayerPrefs.SetInt("TutorialTypeLinked", 1);
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            PlayerPrefs.SetInt("TutorialTypeBoosters", 1);
            BootToMainMenu();
            Complete(0, 13);
            LevelsStorage.Instance.GetChestForIndex(0, 5).State = AddContentState.Received;
            StartLevel(0, 13);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Any<WinPanel>().OnNextLevelButtonClick();
            RunUntil(() => Scene("Levels"), "the levels");
            Run(3);
            var next = Object.FindObjectsOfType<LevelElement>().Single(l => l.LevelNumber == 14);
            Assert.True(Any<RateGamePopup>().gameObject.activeSelf, string.Join("\n", Engine.Log.TakeLast(25)));
            NoErrors();
        }

        [Fact]
        public void J21_ChestTileOpensAndCreditsItsPack()
        {
            BootToMainMenu();
            Complete(0, 6);
            LevelsStorage.Instance.GetChestForIndex(0, 5).State = AddContentState.Found;
            OpenLevels(0);
            Run(2);
            var popup = Any<AdvancedInfoPopup>();
            Assert.True(popup.gameObject.activeSelf);
            popup.OnOkButtonClick();
            Run(5);
            Assert.Equal(6, PlayerData.Instance.ReverseBonusCount);
            Assert.Equal(AddContentState.Received, LevelsStorage.Instance.GetChestForIndex(0, 5).State);
            NoErrors();
        }

        [Fact]
        public void J21_ThreeStarsChestPaysOnceAndTheMapTileFliesToTheMap()
        {
            BootToMainMenu();
            Complete(0, 16);
            LevelsStorage.Instance.GetChestForIndex(0, 5).State = AddContentState.Received;
            LevelsStorage.Instance.GetMapForIndex(0, 9).State = AddContentState.Received;
            int coins = PlayerData.Instance.CoinsCount;
            OpenLevels(0);
            Run(2);
            Any<AdvancedInfoPopup>().OnOkButtonClick();
            Run(5);
            Assert.Equal(coins + 100, PlayerData.Instance.CoinsCount);
            Assert.True(LevelsStorage.Instance.GetThreeStarsChestGot(0));
            RunUntil(() => Scene("Map"), "the map");
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("MapActivated"));

            StartLevel(0, 15);
            GameWindow.Instance.OnPauseButtonClick();
            Run(1);
            Any<PauseWindow>().OnExitLevelButtonClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(5);
            Assert.False(Any<AdvancedInfoPopup>().gameObject.activeSelf);
            Assert.Equal(coins + 100, PlayerData.Instance.CoinsCount);
            NoErrors();
        }

        [Fact]
        public void J21_LastLevelOfAPackWithHiddenLevelsFindsItsMapPiece()
        {
            BootToMainMenu();
            Complete(1, 9);
            LevelsStorage.Instance.GetChestForIndex(1, 4).State = AddContentState.Received;
            LevelsStorage.Instance.GetMapForIndex(1, 3).State = AddContentState.Received;
            StartLevel(1, 9);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Assert.Equal(AddContentState.Found, LevelsStorage.Instance.GetMapForIndex(1, 9).State);
            Any<WinPanel>().OnNextLevelButtonClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(3);
            Assert.NotNull(Element("ThreeStarsChest Map4"));

            var packs = Private<int[]>(LevelsStorage.Instance, "PackEpisodes");
            foreach (int episode in Enumerable.Range(0, LevelsStorage.Instance.EpisodeCount).Except(packs))
                foreach (var map in LevelsStorage.Instance.GetMapRegionsForEpisode(episode))
                    Assert.InRange(map.Index, 0, LevelsStorage.Instance.LevelCountNoHidden(episode) - 2);
            Complete(11, 3);
            OpenLevels(11);
            Assert.Null(Element("ThreeStarsChest Map8"));
            Assert.NotNull(Element("Map Map8"));
            NoErrors();
        }

        [Fact]
        public void J21_QuestTileCreditsAndReturnsToTheMap()
        {
            BootToMainMenu();
            Complete(17, 3);
            LevelsStorage.Instance.GetQuestForIndex(17, 2).State = AddContentState.Found;
            PlayerPrefs.SetInt("TutorialTypeQuest", 1);
            OpenLevels(17);
            Run(2);
            Any<AdvancedInfoPopup>().OnOkButtonClick();
            Run(5);
            Assert.Equal(3, PlayerData.Instance.MagnetBonusCount);
            RunUntil(() => Scene("Map"), "the map");
            NoErrors();
        }
    }
}
