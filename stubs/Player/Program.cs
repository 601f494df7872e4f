// Stand-in for the Unity player: loads the first scene of the build, runs frames in simulated time (the game's log
// goes to the console) and reads typed commands on standard input as the device's input. Without input (CI) or at
// the end of it, it boots until the game is ready, runs a little more, prints the screen and exits.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    /// <summary>The player's own lines in the log.</summary>
    public static class Say
    {
        public static void Line(string text)
        {
            Console.WriteLine("[player] " + text);
        }
    }

    public static class Program
    {
        private const string Usage =
            "commands: tap <object name or path> | swipe <row> <col> <up|down|left|right> | back | key <KeyCode> |\n" +
            "          wait <seconds> | screen | quit";

        /// <summary>Simulated seconds run after each input so that the game reacts to it.</summary>
        private const float SettleSeconds = 0.5f;

        public static int Main(string[] args)
        {
            float bootSeconds = 120f;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                {
                    bootSeconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--fresh")
                {
                    // A first run on the device: no saved game, no preferences.
                    if (Directory.Exists(Application.persistentDataPath))
                    {
                        Directory.Delete(Application.persistentDataPath, true);
                    }
                    Application.persistentDataPath = Application.persistentDataPath;
                }
                else
                {
                    Console.WriteLine("usage: Player [--seconds N] [--fresh]   (boot time limit in simulated seconds, default 120)");
                    Console.WriteLine(Usage);
                    return 2;
                }
            }

            Scenes.Install();
            Say.Line("starting with scene " + Scenes.First + " (saved data in " + Application.persistentDataPath + ")");
            SceneManager.LoadScene(Scenes.First);
            EngineHost.Step();

            bool ready = EngineHost.RunUntil(() => Boot.IsReady || EngineHost.QuitRequested, bootSeconds);
            Say.Line(ready ? string.Format(CultureInfo.InvariantCulture, "the game is ready at {0:0.0} s", Time.unscaledTime)
                : string.Format(CultureInfo.InvariantCulture, "the game is not ready after {0:0} s ({1})", bootSeconds, Boot.Why));
            EngineHost.RunSeconds(5f);

            bool interactive = !Console.IsInputRedirected;
            if (interactive)
            {
                Console.WriteLine(Usage);
            }
            while (!EngineHost.QuitRequested)
            {
                if (interactive)
                {
                    Console.Write("> ");
                }
                string line = Console.ReadLine();
                if (line == null)
                {
                    ScreenView.Print();
                    break;
                }
                int urls = Application.OpenedURLs.Count;
                if (!Run(line.Trim()))
                {
                    break;
                }
                for (int i = urls; i < Application.OpenedURLs.Count; i++)
                {
                    Say.Line("the device opens " + Application.OpenedURLs[i]);
                }
            }
            if (EngineHost.QuitRequested)
            {
                Say.Line("the game quit");
            }
            EngineHost.SendApplicationQuit();
            return 0;
        }

        /// <summary>Runs one command; false to stop.</summary>
        private static bool Run(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0].ToLowerInvariant())
            {
                case "tap":
                    Device.Tap(rest);
                    EngineHost.RunSeconds(SettleSeconds);
                    break;
                case "swipe":
                    int row, col;
                    if (words.Length != 4 || !int.TryParse(words[1], out row) || !int.TryParse(words[2], out col))
                    {
                        Say.Line("swipe <row> <col> <up|down|left|right>");
                        break;
                    }
                    Device.Swipe(row, col, words[3]);
                    EngineHost.RunSeconds(SettleSeconds);
                    break;
                case "back":
                    Device.Key("Escape");
                    EngineHost.RunSeconds(SettleSeconds);
                    break;
                case "key":
                    Device.Key(rest);
                    EngineHost.RunSeconds(SettleSeconds);
                    break;
                case "wait":
                    float seconds;
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        Say.Line("wait <seconds>");
                        break;
                    }
                    EngineHost.RunSeconds(seconds);
                    break;
                case "screen":
                    ScreenView.Print();
                    break;
                case "quit":
                case "exit":
                    return false;
                default:
                    Say.Line("unknown command '" + words[0] + "'");
                    Console.WriteLine(Usage);
                    break;
            }
            return true;
        }
    }

    /// <summary>Whether the game's boot is over (DordaTo.isReady), read by name so the player runs before it builds.</summary>
    public static class Boot
    {
        private const string ManagerType = "ObnoNex.AppManager.DordaTo";

        private static PropertyInfo isReady;
        private static bool searched;

        public static bool IsReady
        {
            get
            {
                PropertyInfo property = Property();
                return property != null && (bool)property.GetValue(null);
            }
        }

        public static string Why
        {
            get { return Property() == null ? ManagerType + " is not in the build" : "DordaTo.isReady is still false"; }
        }

        private static PropertyInfo Property()
        {
            if (!searched)
            {
                searched = true;
                Type type = typeof(WindowManager).Assembly.GetType(ManagerType);
                isReady = type != null ? type.GetProperty("isReady", BindingFlags.Public | BindingFlags.Static) : null;
            }
            return isReady;
        }
    }
}
