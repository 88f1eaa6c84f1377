using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J25, J26: the four boosters and buying them for coins.</summary>
    public class BoosterTests : GameplayTest
    {
        void StartWithBoosters(int episode, int level, int count)
        {
            PlayerPrefs.SetInt("TutorialTypeBoosters", 1);
            PlayerPrefs.SetInt("TutorialTypeLinked", 1);
            SetBoosters(count);
            StartLevel(episode, level);
        }

        [Fact]
        public void J25_BoostersActAndCountDown()
        {
            StartWithBoosters(0, 13, 1);
            var chip = Free.First(c => c.Chip.Linked == Chip.LinkedSide.NONE);
            Tap(chip);
            Booster<ReverseButton>().button.onClick.Invoke();
            Run(2);
            Assert.False(chip.InsideTray);
            Assert.Empty(Game.Tray.Tiles);
            Assert.Equal(0, PlayerData.Instance.ReverseBonusCount);

            var linked = Free.First(c => c.Chip.Linked != Chip.LinkedSide.NONE);
            Booster<HammerToggle>().toggle.isOn = true;
            Tap(linked);
            Run(1);
            Assert.Equal(Chip.LinkedSide.NONE, linked.Chip.Linked);
            Assert.Empty(Game.Tray.Tiles);
            Assert.Equal(0, PlayerData.Instance.HammerBonusCount);

            var first = Free.First(c => c.Chip.Linked == Chip.LinkedSide.NONE);
            var type = first.Chip.Type;
            Tap(first);
            int onBoard = Board.Count(c => c.Chip.Type == type);
            Booster<MagnetToggle>().toggle.isOn = true;
            Run(0.5f);
            first.OnPointerDown(null);
            Run(3);
            Assert.Empty(Game.Tray.Tiles);
            Assert.Equal(onBoard - 2, Board.Count(c => c.Chip.Type == type));
            Assert.Equal(0, PlayerData.Instance.MagnetBonusCount);

            var before = Board.Select(c => c.Chip.Type).OrderBy(t => t).ToList();
            Booster<ShuffleButton>().button.onClick.Invoke();
            Run(3);
            Assert.Equal(before, Board.Select(c => c.Chip.Type).OrderBy(t => t).ToList());
            Assert.Equal(0, PlayerData.Instance.ShuffleBonusCount);

            PlayerData.Instance.HammerBonusCount = 1;
            var hammer = Booster<HammerToggle>().toggle;
            var leaving = Free.First();
            hammer.isOn = true;
            Engine.SendMessage(leaving.gameObject, "MoveByCountdown"); // a chip leaves by itself
            hammer.isOn = false;
            Assert.True(hammer.isOn);
            Assert.Equal(BoosterType.Hammer, BoostersController.Instance.ActiveBooster);
            Settle();
            hammer.isOn = false;
            Assert.Equal(BoosterType.None, BoostersController.Instance.ActiveBooster);

            Booster<ShuffleButton>().button.onClick.Invoke();
            Run(1);
            Assert.Equal(WindowName.BUY_BOOSTERS_PANEL, Window);
            NoErrors();
        }

        [Fact]
        public void J26_BoosterPacksAreBoughtForCoins()
        {
            StartWithBoosters(0, 1, 0);
            Booster<ReverseButton>().button.onClick.Invoke();
            Run(1);
            var popup = Find<BoostersBuyPopup>();
            var items = popup.GetComponentsInChildren<BoostersBuyItem>();
            int coins = PlayerData.Instance.CoinsCount;
            var config = ServerConfig.Instance.Config;
            items[1].GetComponentsInChildren<Button>(true).First().onClick.Invoke();
            Assert.Equal(config.Common.BoostersPacks[1], PlayerData.Instance.ReverseBonusCount);
            Assert.Equal(coins - config.Prices.ReverseCost[1], PlayerData.Instance.CoinsCount);

            Run(1);
            Booster<HammerToggle>().toggle.isOn = true;
            Run(1);
            Assert.False(Booster<HammerToggle>().toggle.isOn);
            Find<BoostersBuyPopup>().GetComponentsInChildren<BoostersBuyItem>()[2].GetComponentsInChildren<Button>(true).First().onClick.Invoke();
            Run(2);
            Assert.Equal(0, PlayerData.Instance.HammerBonusCount);
            Assert.Equal(WindowName.SHOP_WINDOW_FROM_GAME, Window);
            NoErrors();
        }
    }
}
