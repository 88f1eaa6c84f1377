using System;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a reset engine (no objects, an empty PlayerPrefs folder of its own) and the
    /// game's static state reset, then runs the player's scenes.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string PrefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", PrefsDir);
            Environment.SetEnvironmentVariable("GAME_SERVER", null);
        }

        ServerStandIn.GameServer server;

        /// <summary>The server stand-in, started in-process; the game reaches it through GAME_SERVER.</summary>
        protected ServerStandIn.GameServer Server
        {
            get
            {
                if (server == null)
                {
                    server = new ServerStandIn.GameServer();
                    Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
                }
                return server;
            }
        }

        public virtual void Dispose()
        {
            server?.Dispose();
            Engine.Reset();
            if (Directory.Exists(PrefsDir)) Directory.Delete(PrefsDir, true);
        }

        /// <summary>A new start of the program: engine and statics reset, PlayerPrefs read again from the folder.</summary>
        protected void Launch()
        {
            PlayerPrefs.Save();
            Engine.Reset();
            ResetStatics();
            Player.Scenes.Register();
            Player.Program.Start();
        }

        /// <summary>Launches and runs until the main menu is up.</summary>
        protected MainMenu BootToMainMenu()
        {
            Launch();
            RunUntil(() => Scene("Main") && Find<MainMenu>() != null && Window == WindowName.MAIN_WINDOW, "the main menu");
            Engine.RunSeconds(1);
            return Find<MainMenu>();
        }

        /// <summary>A private field, or else a private property, of a game object.</summary>
        protected static T Private<T>(object owner, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic;
            return (T)(owner.GetType().GetField(name, all)?.GetValue(owner) ?? owner.GetType().GetProperty(name, all).GetValue(owner));
        }

        protected static WindowName Window => WindowManager.Instance.GetCurrentWindow();

        protected static bool Scene(string name) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded;

        protected static void Run(float seconds) => Engine.RunSeconds(seconds);

        protected static void RunUntil(Func<bool> condition, string what, float maxSeconds = 20) =>
            Assert.True(Engine.RunUntil(condition, maxSeconds), "timed out waiting for " + what + "\n" + string.Join("\n", Engine.Log.TakeLast(30)));

        protected static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>The component of that type in the loaded scenes, active or not.</summary>
        protected static T Any<T>() where T : Component => All<T>().Single();

        protected static System.Collections.Generic.List<T> All<T>() where T : Component =>
            Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).SelectMany(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
                .Concat(Find<Preload>() is Preload p ? new[] { p.gameObject } : new GameObject[0])
                .SelectMany(g => g.GetComponentsInChildren<T>(true)).ToList();

        /// <summary>No exception escaped the game's code, and every text it asked for was found.</summary>
        protected static void NoErrors()
        {
            Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
            Assert.Empty(Engine.Log.Where(l => l.Contains("missing text key")));
        }

        protected static bool Logged(string text) => Engine.Log.Any(l => l.Contains(text));

        /// <summary>Sets the game's static fields back to their start values, as a new process has them.</summary>
        static void ResetStatics()
        {
            foreach (var type in typeof(Preload).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                if (type.TypeInitializer != null)
                {
                    type.TypeInitializer.Invoke(null, null);
                    continue;
                }
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
    }
}
