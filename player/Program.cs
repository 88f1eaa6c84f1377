// The start: does the Unity player's part. It builds the boot scene, sends the app focus, runs frames until
// the game quits or the given number of seconds (simulated, default 5) has passed, sends pause and quit, and
// prints the log as it goes: the game's Debug.Log lines, each scene load and each change of the current
// window.
using System;
using StandIn;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5;
            Engine.Echo = Console.WriteLine;
            Scenes.Register();
            Start();
            var window = WindowName.NONE;
            bool playing = false;
            while (Engine.Time < seconds && !Engine.QuitRequested)
            {
                Engine.Frame();
                window = ReportWindow(window);
                playing = ReportLevel(playing);
            }
            Stop();
            Console.WriteLine("[player] stopped at " + Engine.Time.ToString("0.0") + " s, window " + ReportWindow(window));
            return 0;
        }

        /// <summary>Builds the boot scene; the app starts running and gets focus.</summary>
        public static void Start()
        {
            Engine.LoadSceneNow(Scenes.Boot);
            Engine.SendToAll("OnApplicationPause", false);
            Engine.SendToAll("OnApplicationFocus", true);
        }

        /// <summary>Sends the app to the background and closes it.</summary>
        public static void Stop()
        {
            Engine.SendToAll("OnApplicationFocus", false);
            Engine.SendToAll("OnApplicationPause", true);
            Engine.SendToAll("OnApplicationQuit");
            UnityEngine.PlayerPrefs.Save();
        }

        /// <summary>Prints the level when play starts on it.</summary>
        static bool ReportLevel(bool playing)
        {
            var game = GameManager.Instance;
            bool now = game != null && game.GameStarted;
            if (now && !playing) Console.WriteLine("[level] " + game.LevelId + " started, " + game.GetChips.Count + " chips placed");
            return now;
        }

        static WindowName ReportWindow(WindowName last)
        {
            var current = WindowManager.Instance == null ? WindowName.NONE : WindowManager.Instance.GetCurrentWindow();
            if (current != last) Console.WriteLine("[window] " + current);
            return current;
        }
    }
}
