using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J24: the special chips and the contents of chips, each as its code says.</summary>
    public class SpecialChipTests : GameplayTest
    {
        static void TapGroupOf(ChipType type)
        {
            foreach (var chip in Free.Where(c => c.Chip.Type == type).Take(3 - Game.Tray.ChipsByType(type).Count).ToList()) Tap(chip);
        }

        static void TapOther(ChipBehavior except) => Tap(Free.Where(c => c != except && !c.Chip.Spiked).OrderByDescending(c => Game.Tray.ChipsByType(c.Chip.Type).Count).First());

        [Fact]
        public void J24_LinkedChipsGoTogetherAndGoldGroupWins()
        {
            PlayerPrefs.SetInt("TutorialTypeLinked", 1);
            StartLevel(0, 13);
            Tap(Free.First(c => c.Chip.Linked != Chip.LinkedSide.NONE));
            Assert.Equal(2, Game.Tray.Count);

            StartLevel(6, 0);
            TapGroupOf(ChipType.CHIP_GOLD);
            Assert.True(Game.IsFinishedLevel);
            RunUntil(() => Window == WindowName.WIN_PANEL, "the win panel");
            NoErrors();
        }

        [Fact]
        public void CountdownChipMovesItselfAtZero()
        {
            PlayerPrefs.SetInt("TutorialTypeCountdown", 1);
            PlayerPrefs.SetInt("TutorialTypeBoosters", 1);
            SetBoosters(1);
            StartLevel(14, 0);
            var countdown = Free.First(c => c.Chip.MovesCount > 0);
            Assert.Equal(5, countdown.Chip.MovesCount);
            var cleaned = Free.Last(c => c.Chip.MovesCount > 0);
            Booster<HammerToggle>().toggle.isOn = true;
            Tap(cleaned); // the hammer takes its countdown away
            Run(1);
            for (int i = 0; i < 6 && !countdown.InsideTray; i++)
            {
                Tap(Free.Where(c => c != cleaned && c.Chip.MovesCount <= 0).OrderByDescending(c => Game.Tray.ChipsByType(c.Chip.Type).Count).First());
                Run(0.5f);
                Settle();
            }
            Assert.True(countdown.InsideTray);
            Assert.False(cleaned.InsideTray);
            NoErrors();
        }

        [Fact]
        public void RaisedSpikesBlockTheTapAndFlipOnOtherTaps()
        {
            PlayerPrefs.SetInt("TutorialTypeSpikes", 1);
            PlayerPrefs.SetInt("TutorialTypeBoosters", 1);
            SetBoosters(1);
            StartLevel(2, 2);
            var spiked = Free.First(c => c.Chip.Spiked);
            if (!Private<bool>(spiked, "_spikesActive")) TapOther(spiked);
            Assert.True(Private<bool>(spiked, "_spikesActive"));
            Tap(spiked);
            Assert.False(spiked.InsideTray);
            TapOther(spiked);
            Tap(spiked);
            Assert.True(spiked.InsideTray);

            var cleaned = Free.First(c => c.Chip.Spiked);
            Booster<HammerToggle>().toggle.isOn = true;
            Tap(cleaned); // the hammer takes its spikes away
            Run(1);
            TapOther(cleaned);
            Tap(cleaned);
            Assert.True(cleaned.InsideTray);
            NoErrors();
        }

        [Fact]
        public void ChainsLoosenWithEachClearedGroup()
        {
            PlayerPrefs.SetInt("TutorialTypeChains", 1);
            StartLevel(1, 2);
            var chained = Free.First(c => c.Chip.Chains > 0);
            int chains = chained.Chip.Chains;
            Tap(chained);
            var tile = Game.Tray.Tiles.Single();
            Assert.Equal(chains, tile.ChainsLeft);
            var other = Free.First(c => c.Chip.Type != chained.Chip.Type && c.Chip.Chains == 0 && Free.Count(f => f.Chip.Type == c.Chip.Type && f.Chip.Chains == 0) >= 3).Chip.Type;
            foreach (var chip in Free.Where(c => c.Chip.Type == other && c.Chip.Chains == 0).Take(3).ToList()) Tap(chip);
            Assert.Equal(chains - 1, tile.ChainsLeft);
            NoErrors();
        }

        [Fact]
        public void ChameleonsTakeTheirNextTypeAfterAMove()
        {
            StartLevel(7, 0);
            var chameleons = Free.Where(c => c.Chip.Chameleon).ToList();
            Assert.Equal(3, chameleons.Count);
            var next = chameleons.ToDictionary(c => c, c => Private<ChipType>(c, "NextChipType"));
            Tap(Free.First(c => !c.Chip.Chameleon));
            Assert.All(chameleons, c => Assert.Equal(next[c], c.Chip.Type));
            NoErrors();
        }

        [Fact]
        public void TimeChipsAndClockContentGiveTime()
        {
            StartLevel(6, 2);
            Run(15);
            float before = GameWindow.Instance.TimeElapsed;
            TapGroupOf(ChipType.CHIP_TIME);
            Assert.InRange(GameWindow.Instance.TimeElapsed, before - 10.5f, before - 8);

            StartLevel(5, 1);
            Run(5);
            before = GameWindow.Instance.TimeLeft;
            TapGroupOf(Free.First().Chip.Type);
            Assert.InRange(GameWindow.Instance.TimeLeft, before + 8, before + 10.5f);
            NoErrors();
        }

        [Fact]
        public void CoinAndBombContentPayOut()
        {
            StartLevel(5, 0);
            int coins = PlayerData.Instance.CoinsCount;
            Assert.All(Game.GetChips.Values, c => Assert.Equal(ChipContentType.COIN, c.Chip.Content));
            TapGroupOf(Free.First().Chip.Type);
            Assert.Equal(coins + ServerConfig.Instance.Config.cCntC, PlayerData.Instance.CoinsCount);

            StartLevel(5, 2);
            TapGroupOf(Free.First().Chip.Type);
            Run(2);
            Assert.Equal(15 - 3 - 3 * ServerConfig.Instance.Config.cCntF, Game.Level.ChipsCount());
            NoErrors();
        }
    }
}
