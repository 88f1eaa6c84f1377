using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J27 to J33: level types, pause, the end of a level, hidden series, freeze and difficulty.</summary>
    public class LevelFlowTests : GameplayTest
    {
        static T Panel<T>() where T : Component => Any<T>();
        static string Hud(string field) => Private<Text>(GameWindow.Instance, field).text;
        static Image Star(int i) => Private<Image[]>(GameWindow.Instance, "stars")[i];

        /// <summary>Fills the tray with chips that make no group.</summary>
        static void FillTray()
        {
            while (!Game.IsFinishedLevel)
            {
                var chip = Free.FirstOrDefault(c => Game.Tray.ChipsByType(c.Chip.Type).Count < 2);
                if (chip == null) break;
                Tap(chip);
            }
        }

        [Fact]
        public void J27_LevelTypesDriveTheHud()
        {
            StartLevel(0, 1);
            Run(3);
            Assert.Equal("0", Hud("currentStateNum"));
            Assert.Equal("2000", Hud("goalToAchieveNum"));

            StartLevel(6, 2); // holds time chips
            Run(65);
            Assert.InRange(GameWindow.Instance.TimeElapsed, 60, 66);
            Assert.Equal("01:0", Hud("currentStateNum").Substring(0, 4));
            Assert.False(Star(2).gameObject.activeSelf);
            Assert.True(Star(1).gameObject.activeSelf);
            foreach (var chip in Free.Where(c => c.Chip.Type == ChipType.CHIP_TIME).ToList()) Tap(chip);
            Assert.True(Star(2).gameObject.activeSelf);
            Run(10); // past the three-star time again
            Assert.False(Star(2).gameObject.activeSelf);

            StartLevel(2, 4);
            RunUntil(() => Window == WindowName.END_GAME_PANEL, "the time to run out", 70);
            Assert.True(GameWindow.Instance.TimeLeft <= 0);
            NoErrors();
        }

        [Fact]
        public void J28_PauseContinueRestartAndExit()
        {
            StartLevel(0, 1);
            GameWindow.Instance.OnPauseButtonClick();
            Run(1);
            Assert.Equal(WindowName.PAUSE_WINDOW, Window);
            Assert.True(GameWindow.Instance.IsPaused);
            Panel<PauseWindow>().OnContinueButtonClick();
            Run(1);
            Assert.False(GameWindow.Instance.IsPaused);
            Assert.Equal(WindowName.GAME_WINDOW, Window);

            Free.First().OnPointerDown(new PointerEventData(null));
            GameWindow.Instance.OnPauseButtonClick(); // no pause while the chip flies
            Assert.False(GameWindow.Instance.IsPaused);
            Settle();
            int lives = LivesController.Instance.LivesCount;
            GameWindow.Instance.OnPauseButtonClick();
            Run(1);
            Panel<PauseWindow>().OnRestartButtonClick();
            Run(1);
            Assert.Equal(WindowName.LIVES_AWAY_PANEL, Window);
            Panel<LivesAwayPanel>().OnConfirmButtonClick();
            WaitForRestart();
            Assert.Equal(lives - 1, LivesController.Instance.LivesCount);
            Assert.Empty(Game.Tray.Tiles);
            Assert.Equal(1, PlayerData.Instance.GetLevelFails("epi0_lev1"));

            Tap(Free.First());
            GameWindow.Instance.OnPauseButtonClick();
            Run(1);
            Panel<PauseWindow>().OnExitLevelButtonClick();
            Run(1);
            Assert.False(Panel<PauseWindow>().gameObject.activeSelf);
            Panel<LivesAwayPanel>().OnCloseButtonClick();
            Run(1);
            Assert.False(GameWindow.Instance.IsPaused);
            Assert.Equal(lives - 1, LivesController.Instance.LivesCount);
            NoErrors();
        }

        [Fact]
        public void J29_WinPanelStoresTheResult()
        {
            StartLevel(0, 4);
            int coins = PlayerData.Instance.CoinsCount;
            PlayToEnd();
            GameWindow.Instance.CurrentScore = 800; // a win with few points
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Run(3);
            Assert.Equal(800, PlayerPrefs.GetInt("BestResult_epi0_lev4"));
            Assert.Equal("Score: 800", Private<Text>(Any<WinPanel>(), "currentScore").text);
            Assert.True(GameStateManager.Instance.IsCompleted("epi0_lev4"));
            int stars = LevelsStorage.Instance.GetStarsByLevelId("epi0_lev4");
            Assert.Equal(1, stars);
            Assert.Equal(stars, Private<GameObject[]>(Any<WinPanel>(), "starsObject").Count(s => s.activeSelf));
            Assert.Equal(coins + ServerConfig.Instance.Config.Common.StarCoins[stars - 1], PlayerData.Instance.CoinsCount);

            Panel<WinPanel>().OnRestartButtonClick();
            WaitForRestart();
            Assert.Equal("epi0_lev4", Game.LevelId);

            BootToMainMenu();
            Complete(1, 7);
            StartLevel(1, 7); // the end of pack 2's hidden series
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Run(2);
            Assert.Equal("6/8", Private<Text>(Private<GoalsElement>(Panel<GoalsPanel>(), "mainGoalElement"), "goalText").text);
            NoErrors();
        }

        [Fact]
        public void J29_WinOnARewardLevelMarksTheRewardFound()
        {
            StartLevel(0, 5);
            PlayToEnd();
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Assert.Equal(AddContentState.Found, LevelsStorage.Instance.GetChestForIndex(0, 5).State);
            Assert.False(GameStateManager.Instance.passedToNextLevel);
            NoErrors();
        }

        [Fact]
        public void J30_LoseThenContinueOrGiveUp()
        {
            PlayerPrefs.SetInt("TutorialTypeStack", 1);
            StartLevel(0, 1);
            PlayerData.Instance.CrystalsCount = 1;
            FillTray();
            RunUntil(() => Window == WindowName.END_GAME_PANEL, "the end panel");
            Panel<EndGamePanel>().OnContinueButtonClick();
            Run(2);
            Assert.Equal(0, PlayerData.Instance.CrystalsCount);
            Assert.True(Game.Tray.Count < Tray.MAX_CAPACITY);
            Assert.False(Game.IsFinishedLevel);

            StartLevel(0, 1);
            int lives = LivesController.Instance.LivesCount;
            FillTray();
            RunUntil(() => Window == WindowName.END_GAME_PANEL, "the end panel");
            Panel<EndGamePanel>().OnSurrenderButtonClick();
            RunUntil(() => Window == WindowName.LOSE_PANEL, "the lose panel");
            Assert.Equal(lives - 1, LivesController.Instance.LivesCount);
            Assert.Equal(1, PlayerData.Instance.GetLevelFails("epi0_lev1"));
            Panel<LosePanel>().OnRestartButtonClick();
            WaitForRestart();
            Assert.Empty(Game.Tray.Tiles);
            NoErrors();
        }

        [Fact]
        public void J31_HiddenSeriesBreaksTheFloor()
        {
            PlayerPrefs.SetInt("TutorialTypeCracks", 1);
            StartLevel(1, 5);
            Assert.True(Game.IsNextLevelHidden());
            PlayToEnd();
            var cracks = Panel<CrackAnimator>();
            Run(1);
            for (int i = 0; i < 3; i++) cracks.OnUserClick();
            WaitForPlay();
            Run(2);
            Assert.Equal("epi1_lev6", Game.LevelId);
            Assert.Equal("epi1_lev5", Game.StartLevelId);
            Assert.False(GameStateManager.Instance.IsCompleted("epi1_lev5"));
            NoErrors();
        }

        [Fact]
        public void J32_CrystalBonusTimeFreezesTheClock()
        {
            PlayerPrefs.SetInt("TutorialTypeBoosters", 1);
            StartLevel(2, 1);
            PlayerData.Instance.EnableCrystalBonusTime(600);
            StartLevel(2, 1);
            Run(10);
            Assert.Equal(0, GameWindow.Instance.TimeElapsed);
            Run(20);
            Assert.InRange(GameWindow.Instance.TimeElapsed, 3, 12);
            NoErrors();
        }

        [Fact]
        public void J33_DifficultyEasesAfterRepeatedFails()
        {
            StartLevel(2, 5);
            Assert.Equal(5, Game.GetChips.Values.Select(c => c.Chip.Type).Distinct().Count());
            for (int i = 0; i < ServerConfig.Instance.Config.Common.FailsBeforeDifficultChange; i++) PlayerData.Instance.IncreaseLevelFails("epi2_lev5");
            StartLevel(2, 5);
            Assert.Equal(4, Game.GetChips.Values.Select(c => c.Chip.Type).Distinct().Count());
            NoErrors();
        }
    }
}
