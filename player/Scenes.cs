// The scenes the player builds: what each holds (the root objects with their components) and only the
// inspector values that the code needs to run. References left unset are filled by the engine stand-in.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    public static partial class Scenes
    {
        public const string Boot = "Preload";

        public static void Register()
        {
            Engine.Scenes[Boot] = BuildBoot;
            Engine.Scenes["Main"] = BuildMain;
            Engine.Scenes["Game"] = BuildGame;
            Engine.Scenes["Map"] = BuildMap;
            Engine.Scenes["Levels"] = BuildLevels;
            Engine.Scenes["Shop"] = BuildShop;
        }

        /// <summary>The first scene: Preload and the objects that live across scene loads under it.</summary>
        static void BuildBoot()
        {
            var preload = Add<Preload>("Preload").gameObject;
            Add<WindowManager>("WindowManager", preload);
            Add<ScreenLock>("ScreenLock", preload).Hidden("blockerImage");
            Add<LoadingScreen>("LoadingScreen", preload).Hidden("loadingText", "waitText");
            Add<LivesController>("LivesController", preload);
            Add<ShopManager>("ShopManager", preload);
            Add<OfferController>("OfferController", preload);
            Add<RewardsController>("RewardsController", preload);
            Add<FacebookStateManager>("FacebookStateManager", preload);
            Add<BuildTypeSettings>("BuildTypeSettings", preload).developerBuildControl = true;
            Add<Bravinor.ConsoleUtils>("ConsoleUtils", preload);
            Add<AnalyticsController>("AnalyticsController", preload);
            var audio = Add<AudioController>("AudioController", preload);
            audio.sounds = new AudioClip[Enum.GetValues(typeof(SoundType)).Length];
            audio.music = new AudioClip[1];
        }

        /// <summary>The main menu.</summary>
        static void BuildMain()
        {
            var canvas = Add<Canvas>("MainCanvas").gameObject;
            Add<FrameRateCounter>("FrameRateCounter", canvas);
            var menu = Add<MainMenu>("MainMenu", canvas);
            Add<TitleMainScript>("Title", canvas).gameObject.Add<Animator>().Declare("Logo", 1.5f);
            Add<RecommendationBanner>("RecommendationBanner", canvas);
            var settings = Add<SettingsPopup>("SettingsPopup", canvas, false).gameObject;
            Add<SoundButton>("SoundButton", settings);
            Add<MusicButton>("MusicButton", settings);
            Add<AboutPopup>("AboutPopup", canvas, false);
            Add<PopUp>("PopUp", canvas, false);
            menu.Set("_developerPanel", Add<DeveloperPanel>("DeveloperPanel", canvas, false).gameObject);
        }
    }
}
