// The Game scene: the board (GameManager with its pool of chips and effects), the HUD (GameWindow and
// its panels), the boosters, the tutorials and the helpers they use.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        const float EffectTime = 0.5f;

        static void BuildGame()
        {
            Add<Camera>("Main Camera");
            Add<GameWindowStyle>("GameWindowStyle").windowStyle = Styles();
            var canvas = Add<Canvas>("GameCanvas").gameObject;
            var window = Add<GameWindow>("GameWindow", canvas);
            var manager = Add<GameManager>("GameManager");
            var field = Obj("GameField", manager.gameObject);
            field.Add<RectMask2D>();
            var chips = Obj("Chips", field);
            manager.GameField = field;
            manager.ChipsParentTransform = chips.transform;
            manager.BlockPanel = Obj("BlockPanel", canvas);
            manager.BlockPanel.Add<Button>();
            manager.Hidden("GameFieldBlockPanel");
            manager.pool = Pool(manager.gameObject);

            var resizer = Add<Resizer>("Resizer", manager.gameObject);
            resizer.Set("ChipsParent", chips);

            var sprites = Add<SpritesSource>("SpritesSource");
            int types = (int)ChipType.CHIP_TIME;
            sprites.ChipSprites = new Sprite[types];
            sprites.AdvancedChipSprites = new Sprite[types];
            sprites.SpecialChipSprites = new Sprite[types];

            var trayBlockers = new GameObject[Tray.MAX_CAPACITY];
            for (int i = 0; i < trayBlockers.Length; i++) trayBlockers[i] = Obj("TrayBlocker" + i, window.gameObject, false);
            window.Set("trayBlockers", trayBlockers);
            window.pauseButton = Add<Button>("PauseButton", canvas);
            window.Set("_pauseWindow", Add<PauseWindow>("PauseWindow", canvas, false));
            var win = Add<WinPanel>("WinPanel", canvas, false).Hidden("winGirlFirst", "winGirlSecond", "wellDoneText");
            var stars = Obj("StarsContainer", win.gameObject);
            window.Set("_winPanel", win.Set("starsContainer", stars).Set("starsObject", new[] { Obj("Star1", stars, false), Obj("Star2", stars, false), Obj("Star3", stars, false) }));
            window.Set("_endGamePanel", Add<EndGamePanel>("EndGamePanel", canvas, false).Hidden("continueText", "surrenderText"));
            Add<LosePanel>("LosePanel", canvas, false);
            window.Set("_livesTakeAwayPanel", Add<LivesAwayPanel>("LivesAwayPanel", canvas, false));
            window.Set("_boostersPopup", BoostersPopup(canvas));
            window.Set("_advancedInfoPopup", InfoPopup(canvas));
            window.Set("_offerPopup", OfferPopup(canvas));
            window.Set("_messagePopup", Add<PopUp>("PopUp", canvas, false));
            window.Set("_developerPanel", Add<DeveloperPanel>("DeveloperPanel", canvas, false));
            var goals = Add<GoalsPanel>("GoalsPanel", canvas, false);
            goals.Set("mainGoalElement", Add<GoalsElement>("MainGoal", goals.gameObject, false));
            goals.Set("questGoalElement", Add<GoalsElement>("QuestGoal", goals.gameObject, false));
            Add<Freezer>("Freezer", canvas).Hidden("leftFreezeStart", "leftFreezeDuration", "rightFreezeStart", "rightFreezeDuration");
            manager.shaker = Add<ScreenShaker>("ScreenShaker", manager.gameObject);

            var cracks = Add<CrackAnimator>("CrackAnimator", canvas, false).Hidden("cracksCanvas");
            var tapDetector = Add<Button>("UserTapDetector", cracks.gameObject, false);
            tapDetector.onClick.AddListener(cracks.OnUserClick);
            cracks.Set("userTapDetector", tapDetector.gameObject);
            cracks.Set("cracks", new List<GameObject> { Obj("Crack1", cracks.gameObject, false), Obj("Crack2", cracks.gameObject, false), Obj("Crack3", cracks.gameObject, false) });
            cracks.Set("tutorialCracks", Tutorial<TutorialChipContent>("TutorialCracks", canvas, TutorialType.Cracks));
            manager.crackAnim = cracks;

            var boosters = Add<BoostersController>("BoostersController", canvas);
            boosters.boosters.Add(Booster<ReverseButton>(boosters.gameObject, BoosterType.Reverse));
            boosters.boosters.Add(Booster<MagnetToggle>(boosters.gameObject, BoosterType.Magnet));
            boosters.boosters.Add(Booster<HammerToggle>(boosters.gameObject, BoosterType.Hammer));
            boosters.boosters.Add(Booster<ShuffleButton>(boosters.gameObject, BoosterType.Shuffle));

            var tutorials = Add<TutorialController>("TutorialController", canvas);
            tutorials._pauseButton = window.pauseButton;
            tutorials.tutorialGameFirst = Tutorial<TutorialGameFirstShow>("TutorialFirst", canvas, TutorialType.First);
            tutorials.tutorialStack = Tutorial<TutorialStack>("TutorialStack", canvas, TutorialType.Stack);
            tutorials.tutorialLinked = Tutorial<TutorialChipContent>("TutorialLinked", canvas, TutorialType.Linked);
            tutorials.tutorialBoosters = Tutorial<TutorialBoosters>("TutorialBoosters", canvas, TutorialType.Boosters);
            tutorials.tutorialChains = Tutorial<TutorialChains>("TutorialChains", canvas, TutorialType.Chains);
            tutorials.tutorialSpikes = Tutorial<TutorialSpikes>("TutorialSpikes", canvas, TutorialType.Spikes);
            tutorials.tutorialCountdown = Tutorial<TutorialCountdown>("TutorialCountdown", canvas, TutorialType.Countdown);
            tutorials.tutorialTrayBlocker = Tutorial<TutorialTrayBlocker>("TutorialTrayBlocker", canvas, TutorialType.TrayBlock);
            var blockerEffect = Obj("TrayBlockerEffect", tutorials.tutorialTrayBlocker.gameObject, false);
            blockerEffect.Add<AnimationCustomEnd>();
            blockerEffect.Add<Animator>().Declare("Play", EffectTime, "OnFinished").defaultState = "Play";
            tutorials.tutorialTrayBlocker.Set("trayBlockerEffect", blockerEffect).Set("trayBlocker", trayBlockers[0]);
        }

        /// <summary>The popup that sells boosters for coins, with its three pack items.</summary>
        static BoostersBuyPopup BoostersPopup(GameObject parent)
        {
            var popup = Add<BoostersBuyPopup>("BoostersBuyPopup", parent, false);
            var items = new List<BoostersBuyItem>();
            for (int i = 0; i < 3; i++) items.Add(Add<BoostersBuyItem>("Pack" + i, popup.gameObject).Set("amountIndex", i));
            return popup.Set("items", items);
        }

        static T Tutorial<T>(string name, GameObject parent, TutorialType type) where T : TutorialBase
        {
            var tutorial = Add<T>(name, parent, false);
            tutorial.Set("type", type).Set("animName", name);
            tutorial.Set("animator", tutorial.gameObject.Add<Animator>());
            Add<Button>("TapArea", tutorial.gameObject).onClick.AddListener(() => TutorialController.Instance.RemoveAll());
            return tutorial;
        }

        static T Booster<T>(GameObject parent, BoosterType type) where T : BoosterSelector
        {
            var booster = Add<T>(type + "Booster", parent);
            booster.type = type;
            booster.anim = Obj("Anim", booster.gameObject, false);
            booster.anim.Add<AnimationCustomEnd>();
            booster.anim.Add<Animator>().Declare("Use", EffectTime, "OnFinished").defaultState = "Use";
            return booster;
        }

        /// <summary>The pool of chips and effects with their prefabs.</summary>
        static ObjectsPool Pool(GameObject parent)
        {
            var pool = Add<ObjectsPool>("Pool", parent);
            var chip = Prefab("Chip");
            chip.Add<SpriteRenderer>();
            var behavior = chip.Add<ChipBehavior>().Hidden("selectEffect");
            foreach (var side in new[] { "Right", "Left", "Top", "Bottom" })
                behavior.Set("lockImage" + side, Add<SpriteRenderer>("Lock" + side, chip, false).gameObject);
            var move = chip.Add<ChipMove>();
            move.enabled = false;
            move.Speed = 3;
            var infos = new List<PoolInfo>
            {
                new PoolInfo { poolName = "Chips", prefab = chip, poolSize = 40 },
                Effect<ThreeMagnetEffect>("ThreeMagnet", "Unlock", "OnFinished"),
                Effect<AnimationCustomEnd>("ChipExplode"),
                Effect<ScoreEffect>("Score", "SetDisable"),
                Effect<Transform>("Disappear", null),
                Effect<Transform>("ChipBoom", null),
                Effect<AnimationCustomEnd>("ChainExplosion"),
                Effect<AnimationCustomEnd>("SpikeExplosion"),
                Effect<AnimationCustomEnd>("LinkedExplosion"),
                Effect<AnimationCustomEnd>("HammerUse"),
                Effect<AnimationCustomEnd>("CountdownEffect"),
                Effect<ShopCoinRemove>("Coins", null),
            };
            infos[11].prefab.GetComponent<ShopCoinRemove>().Hidden("coinBoom", "trailCoin");
            var score = infos[3].prefab.GetComponent<ScoreEffect>();
            (score.ScoreText, score.HitText) = (Add<Text>("ScoreText", infos[3].prefab), Add<Text>("HitText", infos[3].prefab));
            infos[10].prefab.Add<CountdownEffect>().Set("customEnd", infos[10].prefab.GetComponent<AnimationCustomEnd>());
            pool.Set("poolInfo", infos.ToArray());
            return pool;
        }

        /// <summary>A pooled effect whose clip plays when it is taken from the pool and fires the given events at its end.</summary>
        static PoolInfo Effect<T>(string name, params string[] events) where T : Component
        {
            var prefab = Prefab(name);
            prefab.Add<T>();
            if (events == null) return new PoolInfo { poolName = name, prefab = prefab, poolSize = 3 };
            var animator = prefab.Add<Animator>();
            animator.Declare("Play", EffectTime, events.Length == 0 ? new[] { "OnFinished" } : events).defaultState = "Play";
            return new PoolInfo { poolName = name, prefab = prefab, poolSize = 3 };
        }
    }
}
