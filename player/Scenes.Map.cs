// The Map scene (the pieces, the totems panel and the map's popups) and the Levels scene (the strip of an
// episode with its element prefabs and popups).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The map pieces: id, type, the pack they open, the bonus level and pack they carry.</summary>
        static readonly (string id, PieceType type, int pack, int bonusLevel, string bonusPack)[] Pieces =
        {
            ("Map1", PieceType.Pack, 9, -1, ""), ("Map2", PieceType.Pack, 10, -1, ""), ("Map3", PieceType.Pack, 14, -1, ""),
            ("Map4", PieceType.Pack, 2, -1, ""), ("Map5", PieceType.Pack, 7, -1, ""), ("Map6", PieceType.Bonus, -1, 0, "Bonus_Map6"),
            ("Map7", PieceType.Pack, 11, -1, ""), ("Map8", PieceType.GameEnd, -1, -1, ""), ("Map9", PieceType.Bonus, -1, 2, ""),
            ("Map10", PieceType.Pack, 3, -1, ""), ("Map11", PieceType.Bonus, -1, 3, ""), ("Map12", PieceType.Totems, -1, -1, ""),
            ("Map13", PieceType.Quest, 17, -1, ""), ("Map14", PieceType.Pack, 8, -1, ""), ("Map15", PieceType.Pack, 5, -1, ""),
            ("Map16", PieceType.Pack, 6, -1, ""), ("Map17", PieceType.RewardedVideo, -1, -1, ""), ("Map18", PieceType.Pack, 15, -1, ""),
            ("Map19", PieceType.Quest, 13, -1, ""), ("Map20", PieceType.Pack, 4, -1, ""), ("Map21", PieceType.Bonus, -1, 1, "Bonus_Map21"),
            ("Map22", PieceType.Bonus, -1, 4, ""), ("Map23", PieceType.Pack, 1, -1, ""), ("Map24", PieceType.Pack, 0, -1, ""),
        };

        static void BuildMap()
        {
            Add<Camera>("Main Camera");
            Add<GameWindowStyle>("GameWindowStyle").windowStyle = Styles();
            var canvas = Add<Canvas>("MapCanvas").gameObject;
            var window = Add<MapWindow>("MapWindow", canvas);
            var pieces = Obj("Pieces", window.gameObject);
            window.Set("piecesContainer", pieces.transform);
            foreach (var p in Pieces)
            {
                var piece = Add<MapPiece>(p.id, pieces, false);
                piece.gameObject.Add<SpriteRenderer>();
                piece.id = p.id;
                piece.type = p.type;
                piece.packNum = p.pack;
                piece.bonusLevelNum = p.bonusLevel;
                piece.bonusPackId = p.bonusPack;
                if (p.type == PieceType.RewardedVideo)
                    piece.Set("foundedObject", Add<VideoIconMap>("Video", piece.gameObject).Set("coinPrefab", Coin()).gameObject);
            }

            var opened = Add<MapOpenedPanel>("MapOpenedPanel", canvas, false);
            // The art of MapID's 12 pieces, then of a piece outside that list.
            opened.Set("BackgroundsImages", Sprites(13)).Set("MarksImages", Sprites(13));
            window.mapOpenedPanel = opened;
            window.bonusLevelPopup = WithBonusItems(Add<BonusLevelPopup>("BonusLevelPopup", canvas, false));
            window.advancedInfoPopup = InfoPopup(canvas);
            window._rewardPanel = Add<RewardsWindow>("RewardsWindow", canvas, false);
            window._rewardPanel.Set("RewardIcons", new Image[5]).Set("PassIcons", new Image[5]).Set("GetIcons", new Image[5]).Set("Texts", new Text[5]).Set("Amounts", new Text[5]);
            window._rewardPanel.Set("RewardIconsSprites", new Sprite[8]).Set("_getIcon", Add<Image>("GetIcon", window._rewardPanel.gameObject, false).gameObject);
            window._messagePopup = Add<PopUp>("PopUp", canvas, false);
            window.starterPackPopup = StarterPack(canvas);
            window.starterPackButton = Add<StarterPackCountdown>("StarterPackButton", canvas).gameObject;
            window.startLevelPopup = StartPopup(canvas);
            window.offerPopup = OfferPopup(canvas);
            window.boostersPopup = BoostersPopup(canvas);
            window._livesBuyPanel = LivesPopup(canvas);
            window._tutorialMap = Add<TutorialMap>("TutorialMap", canvas, false).Hidden("circleMap", "clickCatcher").Set("mapPiece17", pieces.transform.Find("Map17").gameObject);
            window._tutorialAfterQuest = Add<TutorialAfterQuest>("TutorialAfterQuest", canvas, false);
            window.Set("_developerMapPanel", Add<DeveloperPanel>("DeveloperMapPanel", canvas, false));
            window.Set("_developerTotemPanel", Add<DeveloperPanel>("DeveloperTotemPanel", canvas, false));
            window.Set("_developerAdsPanel", Add<DeveloperPanel>("DeveloperAdsPanel", canvas, false));
            window.Set("_mapComingSon", Obj("MapComingSoon", canvas, false));
            window.Set("_crystalsContainer", Add<MapCrystalsContainer>("MapCrystalsContainer", canvas).Hidden("continueCrystals", "bonusTimeCrystal", "threeStarsOfferCrystal", "doubleRewardCrystal"));
            window.Set("_totemsPanel", TotemsPanel(canvas));
        }

        static Totems TotemsPanel(GameObject parent)
        {
            var totems = Add<Totems>("Totems", parent, false);
            var lanes = new List<TotemLane>();
            for (int i = 0; i < 3; i++) lanes.Add(Add<TotemLane>("Lane" + i, totems.gameObject));
            totems.Set("lanes", lanes).Set("coinsMaxPrize", new RectTransform[3]);
            var hand = Add<TotemHand>("TotemHand", totems.gameObject);
            hand.Set("_totemsPanel", totems).Set("_arrows", new List<RectTransform> { null, null, null });
            hand.Set("_animation", hand.gameObject.Add<Animation>());
            totems.Set("totemsHand", hand.gameObject);
            var chains = Add<TotemsChains>("TotemsChains", totems.gameObject);
            var locks = new List<TotemsLock>();
            for (int i = 0; i < 3; i++)
            {
                var totemLock = Add<TotemsLock>("Lock" + i, chains.gameObject).Set("levelNum", i);
                var anim = Obj("LockAnim", totemLock.gameObject, false);
                anim.Add<Animator>().Declare("Open", EffectTime, "OnFinished").defaultState = "Open";
                totemLock.Set("anim", anim).Set("animEnd", anim.Add<AnimationCustomEnd>());
                locks.Add(totemLock);
            }
            chains.Set("locks", locks);
            totems.Set("totemsChains", chains.gameObject);
            totems.Set("prizePopup", Add<TotemPrizePopup>("TotemPrizePopup", totems.gameObject, false));
            totems.Set("totemsBuy", Add<TotemsBuy>("TotemsBuy", totems.gameObject, false));
            totems.Set("tutorialTotemChains", Add<TutorialTotemShow>("TutorialTotemsChains", totems.gameObject, false).Set("type", TutorialType.TotemsChains));
            totems.Set("tutorialTotem", Add<TutorialTotemShow>("TutorialTotems", totems.gameObject, false).Set("type", TutorialType.Totems));
            return totems;
        }

        static void BuildLevels()
        {
            Add<Camera>("Main Camera");
            Add<GameWindowStyle>("GameWindowStyle").windowStyle = Styles();
            var canvas = Add<Canvas>("LevelsCanvas").gameObject;
            var window = Add<LevelsWindow>("LevelsWindow", canvas);
            var scroll = Add<LevelScroll>("LevelScroll", canvas);
            scroll._scrollRect = scroll.gameObject.Add<ScrollRect>();
            scroll.Set("_levelElementPrefab", Element<LevelElement>("LevelElement"));
            scroll.Set("_levelElementAdvancedPrefab", Element<LevelElement>("LevelElementAdvanced"));
            scroll.Set("_levelElementQuestPrefab", Element<LevelElement>("LevelElementQuest"));
            scroll.Set("_mapElementPrefab", Element<MapElement>("MapElement"));
            scroll.Set("_chestElementPrefab", Element<ChestElement>("ChestElement"));
            scroll.Set("_questElementPrefab", Element<QuestElement>("QuestElement"));
            scroll.Set("_threeStarsChestElementPrefab", Element<ThreeStarsChestElement>("ThreeStarsChestElement"));
            window.levelScroll = scroll;
            window._messagePopup = Add<PopUp>("PopUp", canvas, false);
            window.advancedInfoPopup = InfoPopup(canvas);
            window.startLevelPopup = StartPopup(canvas);
            window.boostersPopup = BoostersPopup(canvas);
            window.rateGamePopup = Add<RateGamePopup>("RateGamePopup", canvas, false);
            window.Set("_livesByPanel", LivesPopup(canvas));
            window.Set("_developerPanel", Add<DeveloperPanel>("DeveloperPanel", canvas, false));
            window._tutorialLevel = Add<TutorialLevelShow>("TutorialLevels", canvas, false);
            window._tutorialQuest = Add<TutorialQuestShow>("TutorialQuest", canvas, false).Hidden("tap");
            window._tutorialThreeStarsChest = Add<TutorialThreeStarsChest>("TutorialThreeStarsChest", canvas, false);
        }

        /// <summary>A strip element prefab; the chest elements' opening clip fires OnFinished.</summary>
        static GameObject Element<T>(string name) where T : ScrollElement
        {
            var prefab = Prefab(name);
            var element = prefab.Add<T>();
            if (element is LevelElement) element.Set("_starImage", new Image[3]);
            if (element is QuestElement) WithBonusItems(element);
            if (element is ChestElement || element is ThreeStarsChestElement)
            {
                element.Hidden("openChest");
                var anim = Obj("OpenAnimation", prefab, false);
                anim.Add<AnimationCustomEnd>();
                anim.Add<Animator>().Declare("Open", EffectTime, "OnFinished").defaultState = "Open";
                element.Set("openAnimation", anim);
            }
            return prefab;
        }

        /// <summary>The starter pack popup with its countdown.</summary>
        static StarterPackPopup StarterPack(GameObject parent)
        {
            var popup = Add<StarterPackPopup>("StarterPackPopup", parent, false);
            Add<StarterPackCountdown>("Countdown", popup.gameObject).Set("popup", true).Hidden("lastChanceText");
            return popup;
        }

        static GameObject Coin()
        {
            var coin = Prefab("Coin");
            coin.Add<ShopCoinRemove>().Hidden("coinBoom", "trailCoin");
            return coin;
        }

        /// <summary>Gives a popup or tile its own set of reward tiles.</summary>
        static T WithBonusItems<T>(T owner) where T : Component
        {
            var setter = Add<BonusItemsSetter>("BonusItems", owner.gameObject);
            var tiles = new List<PieceInfoPanelItem>();
            for (int i = 0; i < 4; i++) tiles.Add(Add<PieceInfoPanelItem>("Tile" + i, setter.gameObject));
            setter.Set("tiles", tiles);
            return owner.Set("bonusItemsContainer", setter);
        }

        /// <summary>The reward and info popup: its close button, shown only for the video offer, and its OK button.</summary>
        static AdvancedInfoPopup InfoPopup(GameObject parent)
        {
            var popup = WithBonusItems(Add<AdvancedInfoPopup>("AdvancedInfoPopup", parent, false));
            var close = Add<Button>("CloseButton", popup.gameObject, false);
            close.onClick.AddListener(popup.OnCloseButtonClick);
            var ok = Add<Button>("OkButton", popup.gameObject);
            ok.onClick.AddListener(popup.OnOkButtonClick);
            return popup.Set("CloseButton", close).Set("OkButton", ok);
        }

        static StartLevelPopup StartPopup(GameObject parent) =>
            Add<StartLevelPopup>("StartLevelPopup", parent, false).Set("coinsAmountText", new Text[4]).Hidden("stars", "clocks", "standartGems", "glassGems", "goldGems");

        static LivesBuy LivesPopup(GameObject parent)
        {
            var lives = Add<LivesBuy>("LivesBuy", parent, false);
            int packs = new ServerConfig.CommonSettingsDO().UnlimitedLivesDuration.Length;
            lives.Set("tutorialLives", Add<TutorialLives>("TutorialLives", lives.gameObject, false).Hidden("tap", "fakeButton"));
            return lives.Set("unlimDurationText", new Text[packs]).Set("unlimCostText", new Text[packs]);
        }

        /// <summary>The offer popup; it switches on the image of the offer that it shows.</summary>
        static OfferPopup OfferPopup(GameObject parent) =>
            Add<OfferPopup>("OfferPopup", parent, false).Hidden("ThreeStarsOfferImage", "DoubleRewardImage", "BonusTimeImage", "ShopOfferImage");

        static List<WindowStyle> Styles()
        {
            var styles = new List<WindowStyle>();
            foreach (WindowStyles style in Enum.GetValues(typeof(WindowStyles))) styles.Add(new WindowStyle { style = style });
            return styles;
        }

        static List<Sprite> Sprites(int count)
        {
            var list = new List<Sprite>();
            for (int i = 0; i < count; i++) list.Add(null);
            return list;
        }
    }
}
