using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J46 and J47: the texts screens show, and the tutorials: where each starts, how it advances, what it stores.</summary>
    public class TutorialTests : GameplayTest
    {
        [Fact]
        public void J46_ScreensShowTextsFromTheLanguageFile()
        {
            BootToMainMenu();
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("xx");
            Assert.Equal("en", SmartLocalization.LanguageManager.Instance.CurrentLanguage);
            StartLevel(0, 1);
            GameWindow.Instance.OnPauseButtonClick();
            Run(1);
            var title = Private<UnityEngine.UI.Text>(Any<PauseWindow>(), "_titleText");
            Assert.Equal("Level 2", title.text);
            NoErrors();
        }

        [Fact]
        public void J47_FirstTutorialGuidesTheFirstLevelToTheEnd()
        {
            StartLevel(0, 0);
            Run(1);
            var tutorial = Any<TutorialGameFirstShow>();
            Assert.True(tutorial.gameObject.activeSelf);
            for (int i = 0; i < 20 && PlayerPrefs.GetInt("TutorialTypeFirst") == 0; i++)
            {
                var chip = Free.FirstOrDefault(c => c.Chip.Type == tutorial._chipType) ?? Free.First();
                Tap(chip);
                Run(0.5f);
            }
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeFirst"));
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            NoErrors();
        }

        [Fact]
        public void BoostersTutorialWalksThroughTheFourBoosters()
        {
            SetBoosters(1); // the chest before this level gives them
            StartLevel(0, 6);
            Run(1);
            var tutorial = Any<TutorialBoosters>();
            Assert.True(tutorial.gameObject.activeSelf);
            TutorialController.Instance.RemoveAll();
            Run(2);
            Assert.NotEmpty(Game.Tray.Tiles);
            BoostersController.Instance.boosters.OfType<ReverseButton>().Single().button.onClick.Invoke();
            Run(2);
            BoostersController.Instance.boosters.OfType<HammerToggle>().Single().toggle.isOn = true;
            Tap(Game.GetChips.Values.First(c => c.Chip.Chains > 0));
            Run(2);
            BoostersController.Instance.boosters.OfType<MagnetToggle>().Single().toggle.isOn = true;
            Run(0.5f);
            InTray.First(c => c.IsAvailable).OnPointerDown(null); // a chip of two chains keeps one after the hammer
            Run(3);
            BoostersController.Instance.boosters.OfType<ShuffleButton>().Single().button.onClick.Invoke();
            Run(3);
            TutorialController.Instance.RemoveAll();
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeBoosters"));
            Assert.False(tutorial.gameObject.activeSelf);
            NoErrors();
        }

        [Theory]
        [InlineData(0, 13, "Linked")]
        [InlineData(1, 2, "Chains")]
        [InlineData(2, 2, "Spikes")]
        [InlineData(14, 0, "Countdown")]
        [InlineData(2, 19, "TrayBlock")]
        public void TipTutorialsShowOnTheirLevelAndAreDoneAfterTheTap(int episode, int level, string name)
        {
            StartLevel(episode, level);
            Run(1);
            if (name == "Chains") Tap(Free.First(c => c.Chip.Chains > 0));
            Run(1);
            var shown = All<TutorialBase>().Where(t => t.gameObject.activeSelf).ToList();
            Assert.Single(shown);
            if (name == "Countdown") Assert.Equal(2, Free.Count(c => c.Chip.MovesCount > 0 && Private<GameObject>(c, "selectEffect").activeSelf));
            var tap = shown[0].GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "TapArea");
            tap.onClick.Invoke();
            tap.onClick.Invoke(); // a second tap before it hides
            Run(2);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialType" + name));
            Assert.False(shown[0].gameObject.activeSelf);
            if (name == "TrayBlock") Assert.True(Private<GameObject[]>(GameWindow.Instance, "trayBlockers")[0].activeSelf);
            NoErrors();
        }

        [Fact]
        public void StackTutorialHoldsTheEndPanelUntilTapped()
        {
            StartLevel(0, 1);
            while (!Game.IsFinishedLevel) Tap(Free.First(c => Game.Tray.ChipsByType(c.Chip.Type).Count < 2));
            Run(2);
            Assert.True(Any<TutorialStack>().gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeStack"));
            TutorialController.Instance.RemoveAll();
            RunUntil(() => Window == WindowName.END_GAME_PANEL, "the end panel");
            NoErrors();
        }

        [Fact]
        public void CracksTutorialShowsOnTheFirstBrokenFloor()
        {
            StartLevel(1, 5);
            PlayToEnd();
            Run(1);
            var tutorial = All<TutorialChipContent>().Single(t => t.gameObject.activeSelf);
            TutorialController.Instance.RemoveAll();
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeCracks"));
            for (int i = 0; i < 3; i++) Any<CrackAnimator>().OnUserClick();
            WaitForPlay();
            Run(1);
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Equal("epi1_lev6", Game.LevelId);
            NoErrors();
        }

        [Fact]
        public void ThreeStarsChestTutorialShowsWhenTheChestOpensShort()
        {
            BootToMainMenu();
            for (int i = 0; i < 16; i++)
            {
                GameStateManager.Instance.SetLevelCompleted("epi0_lev" + i);
                PlayerPrefs.SetInt("BestResult_epi0_lev" + i, 400);
            }
            LevelsStorage.Instance.GetChestForIndex(0, 5).State = AddContentState.Received;
            LevelsStorage.Instance.GetMapForIndex(0, 9).State = AddContentState.Received;
            LevelsStorage.Instance.GetMapForIndex(0, 15).State = AddContentState.Found;
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(3);
            var tutorial = LevelsWindow.Instance._tutorialThreeStarsChest;
            Assert.True(tutorial.gameObject.activeSelf);
            tutorial.OnBackClick();
            var level = Object.FindObjectsOfType<LevelElement>().Single(l => l.LevelNumber == 1);
            level.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null)); // a level tap hides the tutorial
            level.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
            Run(1);
            Assert.Equal(1, Engine.Log.Count(l => l.Contains("FLURRY: Event Tutorial.Completed.ThreeStarsChest")));
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeStarsChest"));
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.False(LevelsStorage.Instance.GetThreeStarsChestGot(0));
            NoErrors();
        }

        [Fact]
        public void LevelsQuestAndLivesIntrosShowOnceAndStoreThemselves()
        {
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(1);
            var intro = Any<TutorialLevelShow>();
            Assert.True(intro.gameObject.activeSelf);
            Assert.False(LevelsWindow.Instance.levelScroll.enabled);
            intro.Hide();
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeLevels"));
            Assert.True(LevelsWindow.Instance.levelScroll.enabled);

            PlayerPrefs.SetInt("SelectedEpisode", 17);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the quest levels");
            Run(1);
            var quest = Any<TutorialQuestShow>();
            Assert.True(quest.gameObject.activeSelf);
            quest.Hide();
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeQuest"));
            NoErrors();
        }

        [Fact]
        public void MapTotemsAndAfterQuestTutorials()
        {
            PlayerPrefs.SetInt("MapPieceState_Map17", (int)AddContentState.Found);
            OpenMap();
            Run(1);
            Assert.True(Any<TutorialMap>().gameObject.activeSelf);
            Piece("Map17").OnPointerDown(null);
            Run(1);
            Assert.True(GameStateManager.Instance.OpenAfterBonusTutorial);
            Assert.True(Logged("FLURRY: Event Tutorial.Completed.Map"));

            MapWindow.Instance.OnTotemsButtonClick();
            Run(1);
            var chains = All<TutorialTotemShow>().Single(t => t.gameObject.activeSelf);
            chains.OnBackClick();
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeTotemsChains"));

            for (int i = 0; i < 3; i++) GameStateManager.Instance.SetLevelCompleted("epi16_lev" + i);
            OpenMap();
            MapWindow.Instance.OnTotemsButtonClick();
            Run(4);
            var totems = All<TutorialTotemShow>().Single(t => t.gameObject.activeSelf);
            totems.OnBackClick();
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTypeTotems"));

            var menu = BootToMainMenu();
            GameStateManager.Instance.passedQuest = true;
            menu.OnPlayClick();
            RunUntil(() => Scene("Map") && MapWindow.Instance != null, "the map");
            Run(4);
            Assert.True(MapWindow.Instance._tutorialAfterQuest.gameObject.activeSelf);
            Assert.False(GameStateManager.Instance.passedQuest);
            MapWindow.Instance._tutorialAfterQuest.OnBackClick();
            Run(1);
            Assert.False(MapWindow.Instance._tutorialAfterQuest.gameObject.activeSelf);
            NoErrors();
        }
    }
}
