// Stand-in for the Unity engine: Time (simulated), Debug (the engine log), Application, Screen, Input
// (state that the player or a test sets), Resources (text assets from Assets/**/Resources) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.FrameTime * Engine.timeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float time => Engine.time;
        public static float realtimeSinceStartup => Engine.unscaledTime;
        public static float timeSinceLevelLoad => Engine.time - Engine.sceneLoadTime;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.Write("Warning: " + message);
        public static void LogError(object message) => Engine.Write("Error: " + message);
        public static void LogException(Exception e) => Engine.Error(e);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, TizenPlayer = 23 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        /// <summary>Reachable only while GAME_SERVER points at the server stand-in.</summary>
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit()
        {
            Engine.Write("[app] Quit");
            Engine.QuitRequested = true;
        }
        public static void OpenURL(string url) => Engine.Write("[app] OpenURL " + url);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51 }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get; set; } = new Touch[0];
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        /// <summary>Stand-in control: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key); else keys.Remove(key);
        }

        internal static void Reset()
        {
            keys.Clear();
            touches = new Touch[0];
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public static class Resources
    {
        static Dictionary<string, string> index;

        /// <summary>Text assets from Assets/**/Resources/&lt;path&gt;.txt|.json|.bytes next to the binaries.</summary>
        public static Object Load(string path)
        {
            if (index == null)
            {
                index = new Dictionary<string, string>();
                var root = Path.Combine(AppContext.BaseDirectory, "Assets");
                if (Directory.Exists(root))
                    foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                    {
                        var rel = file.Substring(root.Length).Replace('\\', '/');
                        int at = rel.IndexOf("/Resources/", StringComparison.Ordinal);
                        if (at < 0) continue;
                        var key = rel.Substring(at + "/Resources/".Length);
                        key = key.Substring(0, key.Length - Path.GetExtension(key).Length);
                        index[key] = file;
                    }
            }
            return index.TryGetValue(path, out var found) ? new TextAsset { name = Path.GetFileNameWithoutExtension(found), text = File.ReadAllText(found) } : null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1, isDone = true };
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }
}
