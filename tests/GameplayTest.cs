using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starting a level through Preload's route and playing it with taps.</summary>
    public abstract class GameplayTest : GameTest
    {
        protected static GameManager Game => GameManager.Instance;

        /// <summary>Opens the Game scene on a level as the editor route does, and waits for play to start.</summary>
        protected void StartLevel(int episode, int level)
        {
            PlayerPrefs.SetInt("EditorMode", 1);
            PlayerPrefs.SetInt("SelectedEpisode", episode);
            PlayerPrefs.SetInt("SelectedLevel", level);
            Launch();
            WaitForPlay();
        }

        /// <summary>Waits for the level to start again after a restart or the next level.</summary>
        protected static void WaitForRestart()
        {
            RunUntil(() => !Game.GameStarted, "the level to restart");
            WaitForPlay();
        }

        protected static void WaitForPlay() => RunUntil(() => Scene("Game") && Game != null && Game.GameStarted && !Game.HasMovingChips, "play to start");

        /// <summary>Opens the Map from the main menu's Play, with the given pieces already shown on it.</summary>
        protected void OpenMap(params string[] shown)
        {
            foreach (var id in shown) PlayerPrefs.SetInt("MapPieceState_" + id, (int)AddContentState.ShownOnMap);
            PlayerPrefs.SetInt("MapActivated", 1);
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            BootToMainMenu().OnPlayClick();
            RunUntil(() => Scene("Map") && MapWindow.Instance != null, "the map");
            Run(3);
        }

        protected static MapPiece Piece(string id) => MapWindow.Instance.PiecesList.Single(p => p.id == id);

        protected static void TapPiece(string id)
        {
            Piece(id).OnPointerDown(new PointerEventData(null));
            Run(1);
        }

        /// <summary>Marks the first levels of an episode completed with a best result.</summary>
        protected static void Complete(int episode, int count, int score = 2000)
        {
            for (int i = 0; i < count; i++)
            {
                GameStateManager.Instance.SetLevelCompleted("epi" + episode + "_lev" + i);
                PlayerPrefs.SetInt("BestResult_epi" + episode + "_lev" + i, score);
            }
        }

        /// <summary>Opens the strip of an episode: from the main menu, or through its pack piece once the map is active.</summary>
        protected void OpenLevels(int episode)
        {
            PlayerPrefs.SetInt("TutorialTypeLevels", 1);
            PlayerPrefs.SetInt("SelectedEpisode", episode);
            BootToMainMenu().OnPlayClick();
            if (PlayerPrefs.GetInt("MapActivated") == 1)
            {
                RunUntil(() => Scene("Map") && Window == WindowName.MAP_WINDOW, "the map");
                Run(3);
                MapWindow.Instance.PiecesList.Single(p => p.type == PieceType.Pack && p.packNum == episode).OnPointerDown(null);
            }
            RunUntil(() => Scene("Levels") && LevelsWindow.Instance != null, "the levels");
            Run(3);
        }

        /// <summary>Presses the back key.</summary>
        protected static void Back()
        {
            Input.SetKey(KeyCode.Escape, true);
            Engine.Frame();
            Input.SetKey(KeyCode.Escape, false);
            Run(1);
        }

        protected static T Booster<T>() where T : BoosterSelector => BoostersController.Instance.boosters.OfType<T>().Single();

        /// <summary>Gives each of the four boosters the same count.</summary>
        protected static void SetBoosters(int count)
        {
            foreach (var key in new[] { "RBC", "MBC", "HBC", "SBC" }) PlayerPrefs.SetInt(key, count);
        }

        protected static List<ChipBehavior> Board => Game.GetChips.Values.Where(c => !c.InsideTray && c.gameObject.activeSelf).ToList();
        protected static List<ChipBehavior> Free => Board.Where(c => c.IsAvailable).ToList();
        protected static List<ChipBehavior> InTray => Game.GetChips.Values.Where(c => c.InsideTray).ToList();

        protected static void Tap(ChipBehavior chip)
        {
            chip.OnPointerDown(new PointerEventData(null));
            Settle();
        }

        /// <summary>Runs frames until no chip flies and the tray has settled.</summary>
        protected static void Settle() => RunUntil(() => !Game.HasMovingChips, "the chips to land", 10);

        /// <summary>Taps the free chip that best completes a group: a type that free chips can make three of now, else a chip that uncovers others, then the type with most tiles in the tray.</summary>
        protected static ChipBehavior NextMove()
        {
            var tray = Game.Tray.Tiles.GroupBy(t => t.Type).ToDictionary(g => g.Key, g => g.Count());
            var free = Free;
            return free.Where(c => c.Chip.Type != ChipType.CHIP_STONE || free.Count(f => f.Chip.Type == ChipType.CHIP_STONE) >= 3)
                .OrderByDescending(c => (tray.TryGetValue(c.Chip.Type, out var n) ? n : 0) + free.Count(f => f.Chip.Type == c.Chip.Type) >= 3)
                .ThenByDescending(c => c.LayerIndex)
                .ThenByDescending(c => tray.TryGetValue(c.Chip.Type, out var n) ? n : 0)
                .ThenByDescending(c => free.Count(f => f.Chip.Type == c.Chip.Type))
                .FirstOrDefault();
        }

        /// <summary>Clears the board group by group.</summary>
        protected static void PlayToEnd(int maxTaps = 100)
        {
            for (int i = 0; i < maxTaps && !Game.IsFinishedLevel; i++)
            {
                var chip = NextMove();
                if (chip == null) break;
                Tap(chip);
            }
        }
    }
}
