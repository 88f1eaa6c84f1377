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
        static MapPiece Piece(string id) => MapWindow.Instance.PiecesList.Single(p => p.id == id);

        void OpenMap()
        {
            PlayerPrefs.SetInt("MapActivated", 1);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Map") && Window == WindowName.MAP_WINDOW, "the map");
            Run(3);
        }

        static void TapPiece(string id)
        {
            Piece(id).OnPointerDown(new PointerEventData(null));
            Run(1);
        }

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
            NoErrors();
        }

        [Fact]
        public void J12_PackPieceOpensItsLevels()
        {
            PlayerPrefs.SetInt("MapPieceState_Map23", (int)AddContentState.ShownOnMap);
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            OpenMap();
            TapPiece("Map23");
            Assert.Equal(WindowName.MAP_OPENED_PANEL, Window);
            Any<MapOpenedPanel>().OnContinueButtonClick();
            RunUntil(() => Scene("Levels"), "the levels of the pack");
            Run(2);
            Assert.Equal(1, LevelsWindow.Instance._selectedEpisode);
            Assert.Equal(WindowName.START_LEVEL_PANEL, Window);
            NoErrors();
        }
    }
}
