using System;
using System.Collections;
using System.Collections.Generic;
using Bravinor;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Remote settings; field defaults act as fallbacks for values missing from the server JSON or a
/// failed download.
/// </summary>
public class ServerConfig : Singleton<ServerConfig>
{
    public class AdsSettingsDO
    {
        public int FSAdmobPercent = 100;
        public int FSChartboostPercent;
        public int VideoAdmobPercent = 100;
        public int VideoChartboostPercent;
        public int VideoUnityPercent = 0;
        public List<string> FullscreenLevels = new List<string>();
        public int VideoCoinsDelay = 21600;
        public int VideoCoinsCount = 15;
        public int VideoSpinsDelay = 21600;
        public int VideoSpinsCount = 1;
        public bool VideoLivesEnabled = true;

    }

    public class RecommendationSettingsDO
    {
        public bool Enabled = false;
        public int Delay = 86400;
        public string Image;
        public string Link;
        public string Id;
    }

    public class CommonSettingsDO
    {
        public int NominalLives = 5;
        /// <summary>
        /// Day, three days, week in seconds; indexes match the three UnlimitedLivesCost prices.
        /// </summary>
        public int[] UnlimitedLivesDuration = new[] { 86400, 259200, 604800 }; // day, three days, week in seconds;
        public int FailsBeforeDifficultChange = 5;
        public int DifficultChange = 10;
        public int DelayBeforeResetToMap = 4 * 3600;  // 4 hours by default
        public int[] StarCoins = new[] { 1, 3, 5 };
        public int[] BoostersPacks = new[] { 1, 5, 10 };
        public int OneLiveTime = 20 * 60;
        public int ContinueGameAddedTime = 30;
        public int ContinueGameClearChips = 3;
        public int BonusCrystallTime = 20;
        public int LevelToShowRate = 14;
    }

    public class PricesSettingsDO
    {
        public int LivesCost = 24;
        public int[] ReverseCost = new[] { 26, 115, 200 };
        public int[] HammerCost = new[] { 36, 165, 300 };
        public int[] MagnetCost = new[] { 66, 315, 600 };
        public int[] ShuffleCost = new[] { 86, 415, 800 };
        public int ContinueGameCost = 100;
        public int[] UnlimitedLivesCost = new[] {250, 500, 999};
    }

    public class StarterPackSettingsDO
    {
        public bool Enabled = true;
        public int Duration = 86400; // day in seconds
    }

    public class TotemsSettingsDO
    {
        public int MinimalCoinsReward = 10;

        public int SmallBoosterReward = 1;
        public int SmallLivesReward = 5;
        public int SmallSpinsReward = 2;
        public int SmallCoinsReward = 200;

        public int BigBoosterReward = 3;
        public int BigLivesReward = 7200;
        public int BigSpinsReward = 5;
        public int BigCoinsReward = 2000;

        /// <summary>
        /// Relative weights, not percentages; they sum to 10000, so 25 is a 0.25% share.
        /// </summary>
        public float[] PrizeChances= new [] {7175f, 500,200,500,200,200,200,200,200,100,200,100,100,100,25f};
    }

    public class ShopSettingsDO
    {
        public int CoinsPack1 = 150;
        public int CoinsPack2 = 400;
        public int CoinsPack3 = 900;
        public int CoinsPack4 = 2500;
        public int CoinsPack5 = 6000;
        public int CoinsOfferMultiplier = 2; // price multiplier for coins offer

        public int SpinsPack1 = 5;
    }

    public class ShopOfferSettingsDO
    {
        public bool Enabled = false;
        public int DelayBeforeStart = 86400; // in seconds
        public int LevelsBeforeStart = 15;
        public int OfferTime = 86400; // in seconds
        public int NotificationTime = 7200; // in seconds
    }

    public class ThreeStarsOfferSettingsDO
    {
        public bool Enabled = false;
        public int LevelsToComplete = 30; // count of levels to show offer
        public int OfferTime = 259200;  // in seconds, three days by default
        public int NotificationTime1 = 2 * 3600; // two hours
        public int NotificationTime2 = 24 * 3600; // day
    }

    public class BonusPackDO
    {
        public string Id;

        public int Coins;
        public int Lives;
        public int UnlimitedLives;
        public int Spins;
        public int Reverses;
        public int Hammers;
        public int Magnets;
        public int Shuffles;
        public int ContinueCrystals;
        public int BonusTimeCrystall;
    }

    public class ServerConfigDO
    {
        public AdsSettingsDO Ads;
        public RecommendationSettingsDO Recomendation;
        public CommonSettingsDO Common;
        public ShopSettingsDO Shop;
        public PricesSettingsDO Prices;
        public TotemsSettingsDO Totems;
        public ShopOfferSettingsDO ShopOffer;
        public StarterPackSettingsDO StarterPack;
        public ThreeStarsOfferSettingsDO ThreeStarsOffer;
        
        /// <summary>
        /// Values here are overridden by the server JSON by field name, so the names have to match
        /// it exactly.
        /// </summary>
        public bool cDRn = true;
		public int cDRt = 172800;
		public int cCntC = 10;
		public int cCntT = 10;
		public int cCntF = 3;

        public List<BonusPackDO> BonusPacks;

        public ServerConfigDO()
        {
            Ads = new AdsSettingsDO();
            Recomendation = new RecommendationSettingsDO();
            Common = new CommonSettingsDO();
            Shop = new ShopSettingsDO();
            Prices = new PricesSettingsDO();
            Totems = new TotemsSettingsDO();
            ShopOffer = new ShopOfferSettingsDO();
            StarterPack = new StarterPackSettingsDO();
            ThreeStarsOffer = new ThreeStarsOfferSettingsDO();

            var bonusPacks = new List<BonusPackDO>();
            // Defaults only; a server config that sends BonusPacks replaces this whole list.
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi0", Reverses = 6, Magnets = 4, Hammers = 4, Shuffles = 3 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi4", UnlimitedLives = 7200 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi0", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi1", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi2", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi3", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi4", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "FinalChest_Epi14", Coins = 100 });
            bonusPacks.Add(new BonusPackDO { Id = "DailyReward_1", Reverses = 2 });
            bonusPacks.Add(new BonusPackDO { Id = "DailyReward_2", Magnets = 2 });
            bonusPacks.Add(new BonusPackDO { Id = "DailyReward_3", Hammers = 2 });
            bonusPacks.Add(new BonusPackDO { Id = "DailyReward_4", Shuffles = 1 });
            bonusPacks.Add(new BonusPackDO { Id = "DailyReward_5", ContinueCrystals = 1 });
            bonusPacks.Add(new BonusPackDO { Id = "Quest_Epi17", Magnets = 3, Reverses = 3, Hammers = 3, Shuffles = 3 });
            bonusPacks.Add(new BonusPackDO { Id = "Quest_Epi15", Magnets = 5, Reverses = 5, Hammers = 5, Shuffles = 5 });
            
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_1", Magnets = 1 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_2", Coins = 10 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_3", Shuffles = 1 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_4", Spins = 2 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_5", Coins = 30 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_6", Lives = 3 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_7", Hammers = 1 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_8", Coins = 40 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_9", Reverses = 2 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_10", Coins = 20 });
            bonusPacks.Add(new BonusPackDO { Id = "Chest_Epi13_11", ContinueCrystals = 2 });

            bonusPacks.Add(new BonusPackDO { Id = "Bonus_Map6", Spins = 10 });
            bonusPacks.Add(new BonusPackDO { Id = "Bonus_Map21", BonusTimeCrystall = 4 * 3600 });

            bonusPacks.Add(new BonusPackDO { Id = "StarterPack", Coins = 300, Reverses = 3, Magnets = 3, Hammers = 3, Shuffles = 3, UnlimitedLives = 86400 });

            BonusPacks = bonusPacks;
        }

        public BonusPackDO GetBonusPack(string id)
        {
            // Returns null when no pack has this Id.
            return BonusPacks.Find(p => p.Id == id);
        }
    }

    public class ServerConfigDescrDO
    {
        public string loc;
        public string text;
    }

    public Sprite recommendSprite;
    public bool ConfigUpdated { get; private set; }

    private ServerConfigDO _config = new ServerConfigDO();
    public ServerConfigDO Config
    {
        get { return _config; }
        private set { _config = value; }
    }

    public event Action OnConfigUpdated;

    void Start()
    {
        ConfigUpdated = false;
		StartCoroutine(UpdateConfigFromServer());

        // The sprite load is hooked only when the server day differs from the stored day under
        // "RecommendShownKey__day".
        if (Singleton<ConsoleUtils>.Instance.ServerTime.Day != PlayerPrefs.GetInt("RecommendShownKey__day"))
        {
            OnConfigUpdated += delegate ()
            {
                StartCoroutine(LoadRecommendSprite());
            };
        }
    }

    public bool IsLevelWithFS(string levelTitle)
    {
        return Config.Ads.FullscreenLevels.Contains(levelTitle);
    }

    IEnumerator UpdateConfigFromServer()
    {
        // The ticks query parameter makes each request URL unique so caches do not serve an old
        // config.
        WWW www = new WWW(BuildConfigurator.Instance.Common.ServerConfigUrl + "?p=" + Singleton<ConsoleUtils>.Instance.ServerTime.Ticks);
        yield return www;
        string configString = string.Empty;
        if (string.IsNullOrEmpty(www.error))
        {
            configString = www.text;
        }
        else if (PlayerPrefs.HasKey("server_config"))
        {
            configString = PlayerPrefs.GetString("server_config");
        }

        try
        {
            Config = JsonReader.Deserialize<ServerConfigDO>(configString);
            // The string is cached only after it deserializes without throwing.
            PlayerPrefs.SetString("server_config", configString);
        }
        catch(Exception ex)
        {
        }

        // A parse that yields null falls back to the built-in defaults.
        if (Config == null)
        {
            Config = new ServerConfigDO();
        }

        // Listeners are told even when the download and cache failed, so they always get one
        // update.
        ConfigUpdated = true;
        if(OnConfigUpdated != null)
        {
            OnConfigUpdated();
        }
    }

    IEnumerator LoadRecommendSprite()
    {
        var configUrl = BuildConfigurator.Instance.Common.ServerConfigUrl;
        // The image path is resolved next to the config file, keeping everything up to the last
        // slash.
        configUrl = configUrl.Remove(configUrl.LastIndexOf("/") + 1);
        WWW www = new WWW(configUrl + Config.Recomendation.Image + "?p=" + Singleton<ConsoleUtils>.Instance.ServerTime.Ticks);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }

        // Images with width or height 8 are treated as not loaded and no sprite is made.
        if(www.texture.width != 8 && www.texture.height != 8)
        {
            recommendSprite = UnityEngine.Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        }
    }

	public int GetCoinsCount(InAppController.InAppItem item)
	{
		switch (item)
		{
			case InAppController.InAppItem.CoinsPack1:
				return Config.Shop.CoinsPack1;
			case InAppController.InAppItem.CoinsPack2:
				return Config.Shop.CoinsPack2;
			case InAppController.InAppItem.CoinsPack3:
				return Config.Shop.CoinsPack3;
			case InAppController.InAppItem.CoinsPack4:
				return Config.Shop.CoinsPack4;
			case InAppController.InAppItem.CoinsPack5:
				return Config.Shop.CoinsPack5;
            case InAppController.InAppItem.CoinsPack1Coins:
                // Offer packs give the base pack count times CoinsOfferMultiplier, so 150 coins at
                // multiplier 2 gives 300.
                return Config.Shop.CoinsPack1 * Config.Shop.CoinsOfferMultiplier;
            case InAppController.InAppItem.CoinsPack2Coins:
                return Config.Shop.CoinsPack2 * Config.Shop.CoinsOfferMultiplier;
            case InAppController.InAppItem.CoinsPack3Coins:
                return Config.Shop.CoinsPack3 * Config.Shop.CoinsOfferMultiplier;
            case InAppController.InAppItem.CoinsPack4Coins:
                return Config.Shop.CoinsPack4 * Config.Shop.CoinsOfferMultiplier;
            case InAppController.InAppItem.CoinsPack5Coins:
                return Config.Shop.CoinsPack5 * Config.Shop.CoinsOfferMultiplier;
        }
		// Items that are not coin packs give 0.
		return 0;
	}

	public int GetSpinsCount(InAppController.InAppItem item)
	{
		switch (item)
		{
			case InAppController.InAppItem.SpinsPack1:
				return Config.Shop.SpinsPack1;
		}
		return 0;
	}
}
