// The start: builds the "Splash" scene, then runs frames on the stand-in engine and feeds it the
// player's typed commands (one a line, from standard input) until quit or the end of input.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Weltavex;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(args, Console.In);
        }

        /// <summary>
        /// Runs the game on the given input; returns the exit code (2 for bad arguments).
        /// </summary>
        public static int Run(string[] args, TextReader input)
        {
            string prefs = "PlayerPrefs.txt";
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--prefs": prefs = value; i++; break;
                    case "--seed":
                        int seed;
                        if (!int.TryParse(value, out seed)) return Usage();
                        UnityEngine.Random.InitState(seed);
                        i++;
                        break;
                    case "--channel": SceneBuilder.Channel = value ?? ""; i++; break;
                    default: return Usage();
                }
                if (value == null) return Usage();
            }
            prefs = Path.GetFullPath(prefs);
            Engine.DataFolder = Path.GetDirectoryName(prefs);
            PlayerPrefs.FilePath = prefs;

            RegisterAchievements();
            Engine.SceneLoader = SceneBuilder.Load;
            SceneBuilder.BuildSplash();

            var commands = new Commands();
            commands.Frames(1);
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            // A phone going to the background: the game saves what it keeps on pause.
            Engine.SetApplicationPause(true);
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: Host [--prefs FILE] [--seed N] [--channel NAME]");
            return 2;
        }

        /// <summary>
        /// The game's Google Play achievements as its Play console defines them: one incremental
        /// achievement per theme (a step per story piece), Peace, and the hidden Curtain.
        /// </summary>
        static void RegisterAchievements()
        {
            var list = GooglePlayManager.Instance.Achievements;
            list.Add(new GPAchievement("ACHIEVEMENT_ID_VOID", "Void", GPAchievementType.TYPE_INCREMENTAL, PieceCount(0), GPAchievementState.STATE_REVEALED));
            list.Add(new GPAchievement("ACHIEVEMENT_ID_TUNNEL", "Tunnel", GPAchievementType.TYPE_INCREMENTAL, PieceCount(1), GPAchievementState.STATE_REVEALED));
            list.Add(new GPAchievement("ACHIEVEMENT_ID_DEEPSEA", "Deep Sea", GPAchievementType.TYPE_INCREMENTAL, PieceCount(2), GPAchievementState.STATE_REVEALED));
            list.Add(new GPAchievement("ACHIEVEMENT_ID_PEACE", "Peace", GPAchievementType.TYPE_STANDARD, 0, GPAchievementState.STATE_HIDDEN));
            list.Add(new GPAchievement("ACHIEVEMENT_ID_CURTAIN", "Curtain", GPAchievementType.TYPE_STANDARD, 0, GPAchievementState.STATE_HIDDEN));
        }

        /// <summary>
        /// Pieces of a theme (TitleKey) in the game's piece data; 3 if the file cannot be read.
        /// </summary>
        static int PieceCount(int titleKey)
        {
            try
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "gde_data.json");
                int count = 0;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty item in doc.RootElement.EnumerateObject())
                    {
                        JsonElement key;
                        if (item.Value.TryGetProperty("TitleKey", out key) && key.GetInt32() == titleKey) count++;
                    }
                }
                return count > 0 ? count : 3;
            }
            catch (Exception)
            {
                return 3;
            }
        }
    }
}
