using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs that talk to the game's servers, with the server stand-in started in-process.</summary>
    public class ServerTests : GameTest
    {
        GameServer server => Server;

        void Connect() => Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);

        static ServerConfig.ServerConfigDO ConfigAfterStart()
        {
            RunUntil(() => ServerConfig.Instance.ConfigUpdated, "the config");
            return ServerConfig.Instance.Config;
        }

        [Fact]
        public void J40_RemoteConfigIsFetchedCachedAndFallsBack()
        {
            var config = JObject.Parse(server.Config);
            config["Common"]["NominalLives"] = 7;
            server.Config = config.ToString();
            Connect();
            BootToMainMenu();
            Assert.Equal(7, ConfigAfterStart().Common.NominalLives);
            Assert.Contains("\"NominalLives\": 7", PlayerPrefs.GetString("server_config"));

            Environment.SetEnvironmentVariable("GAME_SERVER", null);
            BootToMainMenu();
            Assert.Equal(7, ConfigAfterStart().Common.NominalLives);

            PlayerPrefs.DeleteAll();
            BootToMainMenu();
            Assert.Equal(5, ConfigAfterStart().Common.NominalLives);
            NoErrors();
        }

        [Fact]
        public void J45_FirstLaunchIsReportedAndValidationRefused()
        {
            Connect();
            BootToMainMenu();
            Assert.Single(server.Launches);
            Assert.Contains("userid=" + PlayerData.Instance.UserId, server.Launches.Single());

            bool? valid = null;
            ServerConfig.Instance.StartCoroutine(Bravinor.ConsoleUtils.Instance.ValidatePurchase("receipt", "signature", v => valid = v));
            Run(0.1f);
            Assert.False(valid);
            Assert.Contains("rec=receipt", server.Validations.Single());

            BootToMainMenu();
            Assert.Single(server.Launches);
            NoErrors();
        }
    }
}
