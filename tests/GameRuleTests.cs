using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the level jobs rest on: tray order, combos, the generator's groups, stars by level type.</summary>
    public class GameRuleTests : GameplayTest
    {
        [Fact]
        public void TrayPutsAlikeTilesSideBySide()
        {
            StartLevel(0, 1);
            var a = Free.First();
            var b = Free.First(c => c.Chip.Type != a.Chip.Type);
            Tap(a);
            Tap(b);
            Tap(Free.First(c => c.Chip.Type == a.Chip.Type));
            var order = Game.Tray.GetOrdered().Select(t => t.Type).ToList();
            Assert.Equal(new[] { a.Chip.Type, a.Chip.Type, b.Chip.Type }, order);
            NoErrors();
        }

        [Fact]
        public void FastClearsBuildACombo()
        {
            StartLevel(0, 1);
            void ClearGroup()
            {
                var type = Free.GroupBy(c => c.Chip.Type).First(g => g.Count() >= 3).Key;
                foreach (var chip in Free.Where(c => c.Chip.Type == type).Take(3).ToList()) Tap(chip);
            }
            ClearGroup();
            ClearGroup();
            Assert.Equal(200 + 400, GameWindow.Instance.CurrentScore);
            Run(4);
            ClearGroup();
            Assert.Equal(200 + 400 + 200, GameWindow.Instance.CurrentScore);
            NoErrors();
        }

        [Fact]
        public void GeneratorFillsDummyCellsInGroupsAroundFixedChips()
        {
            BootToMainMenu();
            var level = new Level(0, 0);
            level.Params.Difficult = 66;
            level.AddLayer();
            level.AddLayer();
            for (int i = 0; i < 12; i++) level.Layers[0].AddChip(i % 6, i / 6, i < 3 ? ChipType.DUMMY : ChipType.CHIP_STONE);
            for (int i = 0; i < 27; i++) level.Layers[1].AddChip(i % 9, i / 9, ChipType.DUMMY);
            new LevelGenerator(level).Generate();
            var all = level.Layers.SelectMany(l => l.Chips).ToList();
            Assert.DoesNotContain(all, c => c.Type == ChipType.DUMMY);
            Assert.Equal(9, all.Count(c => c.Type == ChipType.CHIP_STONE));
            Assert.All(all.Where(c => c.Type != ChipType.CHIP_STONE).GroupBy(c => c.Type), g => Assert.Equal(0, g.Count() % 3));
            Assert.Equal(9, all.Where(c => c.Type != ChipType.CHIP_STONE).Select(c => c.Type).Distinct().Count());

            level.Layers[1].Chips[0].Type = ChipType.DUMMY; // a partly dealt board is dealt again
            new LevelGenerator(level).Generate();
            Assert.DoesNotContain(level.Layers.SelectMany(l => l.Chips), c => c.Type == ChipType.DUMMY);
            NoErrors();
        }

        [Fact]
        public void StarsCountScoreUpAndTimeDown()
        {
            BootToMainMenu();
            var storage = LevelsStorage.Instance;
            PlayerPrefs.SetInt("BestResult_epi0_lev1", 1000);
            Assert.Equal(2, storage.GetStarsByLevelId("epi0_lev1"));
            PlayerPrefs.SetInt("BestResult_epi0_lev1", 2000);
            Assert.Equal(3, storage.GetStarsByLevelId("epi0_lev1"));
            Assert.Equal(0, storage.GetStarsByLevelId("epi2_lev1"));
            PlayerPrefs.SetInt("BestResult_epi2_lev1", 100);
            Assert.Equal(2, storage.GetStarsByLevelId("epi2_lev1"));
            PlayerPrefs.SetInt("BestResult_epi2_lev1", 200);
            Assert.Equal(1, storage.GetStarsByLevelId("epi2_lev1"));
            PlayerPrefs.SetInt("BestResult_epi2_lev1", 50);
            Assert.Equal(3, storage.GetStarsByLevelId("epi2_lev1"));
        }
    }
}
