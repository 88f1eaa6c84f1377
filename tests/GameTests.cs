using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameTests : GameplayTest
    {
        [Fact]
        public void J22_LevelStartsFromTheSelectedLevel()
        {
            StartLevel(0, 1);
            Assert.Equal("epi0_lev1", Game.LevelId);
            Assert.Equal(WindowName.GAME_WINDOW, Window);
            Assert.Equal(12, Game.GetChips.Count);
            Assert.DoesNotContain(Game.GetChips.Values, c => c.Chip.Type == ChipType.DUMMY);
            Assert.All(Game.GetChips.Values.GroupBy(c => c.Chip.Type), g => Assert.Equal(0, g.Count() % 3));
            Assert.Equal(0, PlayerPrefs.GetInt("EditorMode"));
            NoErrors();
        }

        [Fact]
        public void J23_TapChipsClearsGroupsAndWins()
        {
            StartLevel(0, 1);
            var first = Free.First();
            var type = first.Chip.Type;
            Tap(first);
            Assert.True(first.InsideTray);
            Assert.Single(Game.Tray.Tiles);
            foreach (var chip in Free.Where(c => c.Chip.Type == type).Take(2).ToList()) Tap(chip);
            Assert.Empty(Game.Tray.Tiles);
            Assert.Equal(200, GameWindow.Instance.CurrentScore);
            Assert.Contains(All<ScoreEffect>(), e => e.ScoreText.text == "200");
            PlayToEnd();
            Assert.True(Game.IsFinishedLevel);
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            Assert.True(GameWindow.Instance.CurrentScore > 600, "combos add up");
            NoErrors();
        }
    }
}
