using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>J10 to J15: the map, its pieces, the daily reward and the totems.</summary>
    public class MapTests : GameplayTest
    {
        [Fact]
        public void J10_MapShowsPiecesByTheirStates()
        {
            PlayerPrefs.SetInt("MapPieceState_Map23", (int)AddContentState.Found);
            OpenMap();
            Assert.Equal(1, PlayerPrefs.GetInt("MapActivated"));
            Assert.True(Piece("Map24").gameObject.activeSelf);
            Assert.True(Piece("Map23").gameObject.activeSelf);
            Assert.Equal(AddContentState.ShownOnMap, Piece("Map23").State);
            Assert.False(Piece("Map1").gameObject.activeSelf);

            Complete(0, 16);
            PlayerPrefs.SetInt("MapPieceState_Map24", (int)AddContentState.PopupShown);
            OpenMap();
            var icon = Private<GameObject>(Piece("Map24"), "foundedObject").transform;
            var raised = icon.localPosition;
            MapWindow.Instance.RefreshMap(); // as after a sync
            Assert.Equal(raised, icon.localPosition);
            NoErrors();
        }

        [Fact]
        public void J11_DailyRewardCreditsTheDayAndResetsAfterAMissedDay()
        {
            PlayerPrefs.SetInt("ActivatedRewards", 1);
            PlayerPrefs.SetInt("start_day", DateTime.Now.AddDays(-5).Day);
            PlayerPrefs.SetInt("start_month", DateTime.Now.AddDays(-5).Month);
            PlayerPrefs.SetInt("save_day", DateTime.Now.AddDays(-1).Day);
            PlayerPrefs.SetInt("save_month", DateTime.Now.AddDays(-1).Month);
            PlayerPrefs.SetInt("rew_day", 2);
            OpenMap();
            Assert.Equal(WindowName.REWARDS_PANEL, Window);
            var rewards = Any<RewardsWindow>();
            rewards.OnClickContinueButton();
            Run(2);
            Assert.Equal(2, PlayerData.Instance.MagnetBonusCount);
            Assert.Equal(3, PlayerPrefs.GetInt("rew_day"));
            rewards.OnClickContinueButton();
            Run(1);
            Assert.Equal(WindowName.MAP_WINDOW, Window);

            PlayerPrefs.SetInt("save_day", DateTime.Now.AddDays(-3).Day);
            PlayerPrefs.SetInt("save_month", DateTime.Now.AddDays(-3).Month);
            OpenMap();
            rewards = Any<RewardsWindow>();
            rewards.OnClickContinueButton();
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("rew_day"));
            rewards.OnClickContinueButton();
            Run(2);
            Assert.Equal(2, PlayerData.Instance.ReverseBonusCount);
            Assert.Equal(2, PlayerPrefs.GetInt("rew_day"));

            var missed = DateTime.Now.AddMonths(-1).AddDays(-2); // two days back, a month earlier
            PlayerPrefs.SetInt("save_day", missed.Day);
            PlayerPrefs.SetInt("save_month", missed.Month);
            OpenMap();
            Any<RewardsWindow>().OnClickContinueButton();
            Run(1);
            Assert.Equal(1, PlayerPrefs.GetInt("rew_day"));
            NoErrors();
        }

        [Fact]
        public void J12_PackPieceOpensItsLevels()
        {
            PlayerPrefs.SetInt("MapPieceState_Map7", (int)AddContentState.ShownOnMap);
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            OpenMap();
            TapPiece("Map7"); // a piece without art of its own
            Assert.Equal(WindowName.MAP_OPENED_PANEL, Window);
            Assert.NotEmpty(Private<UnityEngine.UI.Text>(Any<MapOpenedPanel>(), "_titleText").text);
            Any<MapOpenedPanel>().OnContinueButtonClick();
            RunUntil(() => Scene("Levels"), "the levels of the pack");
            Run(2);
            Assert.Equal(11, LevelsWindow.Instance._selectedEpisode);
            Assert.Equal(WindowName.START_LEVEL_PANEL, Window);
            NoErrors();
        }
    }
}
namespace Game.Tests
{
    public class MapPieceTests : GameplayTest
    {
        [Fact]
        public void J12_QuestBonusAndInfoPieces()
        {
            OpenMap("Map19", "Map6", "Map8");
            TapPiece("Map19");
            Assert.Equal(WindowName.BONUS_LEVEL_PANEL, Window);
            var popup = Any<BonusLevelPopup>();
            typeof(BonusLevelPopup).GetMethod("OnStartClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(popup, null);
            RunUntil(() => Scene("Levels"), "the quest episode");
            Assert.Equal(13, LevelsWindow.Instance._selectedEpisode);

            OpenMap();
            TapPiece("Map8");
            Assert.True(Any<AdvancedInfoPopup>().gameObject.activeSelf);

            OpenMap();
            TapPiece("Map6");
            Assert.Equal(WindowName.BONUS_LEVEL_PANEL, Window);
            popup = Any<BonusLevelPopup>();
            typeof(BonusLevelPopup).GetMethod("OnStartClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(popup, null);
            WaitForPlay();
            Assert.Equal("epi12_lev0", Game.LevelId);
            int spins = PlayerData.Instance.SpinsCount;
            PlayToEnd();
            RunUntil(() => Any<AdvancedInfoPopup>().gameObject.activeSelf, "the reward popup");
            Run(1);
            Back(); // presses OK, as the popup shows no close button
            Back();
            Run(3);
            Assert.Equal(spins + 10, PlayerData.Instance.SpinsCount);
            NoErrors();
        }

        [Fact]
        public void J13_VideoCoinsPieceTakesTheNoAdBranch()
        {
            _ = Server;
            OpenMap("Map17");
            int coins = PlayerData.Instance.CoinsCount;
            TapPiece("Map17");
            var popup = Any<AdvancedInfoPopup>();
            Assert.True(popup.gameObject.activeSelf, string.Join("\n", Engine.Log.TakeLast(20)));
            popup.OnOkButtonClick();
            Run(1);
            Assert.True(PlayerPrefsUtils.HasDateTime("LastInterstitialLaunch"), string.Join("\n", Engine.Log.TakeLast(20)));
            Any<AdvancedInfoPopup>().OnOkButtonClick();
            Run(5);
            Assert.Equal(coins + ServerConfig.Instance.Config.Ads.VideoCoinsCount, PlayerData.Instance.CoinsCount);
            Assert.False(MapWindow.Instance.RewardedVideoAvailable());
            NoErrors();
        }
    }
}
namespace Game.Tests
{
    public class TotemTests : GameplayTest
    {
        void OpenTotems(bool unlocked)
        {
            PlayerPrefs.SetInt("MapPieceState_Map12", (int)AddContentState.PopupShown);
            PlayerPrefs.SetInt("TutorialTypeTotems", 1);
            PlayerPrefs.SetInt("TutorialTypeTotemsChains", 1);
            PlayerPrefs.SetInt("TotemQuestComplete", unlocked ? 1 : 0);
            OpenMap();
            MapWindow.Instance.OnTotemsButtonClick();
            Run(2);
            Assert.Equal(WindowName.TOTEMS_PANEL, Window);
        }

        static int Wealth => PlayerData.Instance.CoinsCount + PlayerData.Instance.ReverseBonusCount + PlayerData.Instance.MagnetBonusCount
            + PlayerData.Instance.HammerBonusCount + PlayerData.Instance.ShuffleBonusCount + PlayerData.Instance.SpinsCount + LivesController.Instance.LivesCount
            + (LivesController.Instance.IsLivesUnlimited ? 1 : 0);

        static void Swipe()
        {
            var hand = Any<TotemHand>();
            hand.OnPointerDown(new PointerEventData(null) { position = new Vector2(0, 0) });
            hand.OnPointerUp(new PointerEventData(null) { position = new Vector2(0, 100) });
        }

        [Fact]
        public void J14_LeverSpendsASpinAndPaysAPrize()
        {
            OpenTotems(true);
            int spins = PlayerData.Instance.SpinsCount;
            int wealth = Wealth;
            Swipe();
            Assert.Equal(spins - 1, PlayerData.Instance.SpinsCount);
            Run(10);
            Assert.True(Wealth > wealth - 1, "a prize is paid");
            NoErrors();
        }

        [Fact]
        public void J14_LocksStartTotemLevelsAndChainsBreakWhenAllAreDone()
        {
            OpenTotems(false);
            All<TotemsLock>()[0].OnClick();
            Run(1);
            Assert.Equal(WindowName.START_LEVEL_PANEL, Window);
            Any<StartLevelPopup>().OnGoButtonClick();
            WaitForPlay();
            Assert.Equal(16, Game.EpisodeIndex);

            for (int i = 0; i < 3; i++) GameStateManager.Instance.SetLevelCompleted("epi16_lev" + i);
            OpenTotems(false);
            Run(3);
            Assert.Equal(1, PlayerPrefs.GetInt("TotemQuestComplete"));
            NoErrors();
        }

        [Fact]
        public void J15_SpinsForTheStoreOrAVideo()
        {
            _ = Server;
            PlayerPrefs.SetInt("TotemSpinsCount", 0);
            OpenTotems(true);
            var buy = Any<TotemsBuy>();
            buy.BuySpins();
            Run(2);
            Assert.Equal(0, PlayerData.Instance.SpinsCount);
            Assert.Equal(WindowName.MESSAGE_POPUP, Window);
            Assert.True(Logged("purchase") && Logged("unpaid"));

            buy.ShowRewardedAd();
            Run(1);
            Assert.Equal(ServerConfig.Instance.Config.Ads.VideoSpinsCount, PlayerData.Instance.SpinsCount);
            NoErrors();
        }
    }
}
