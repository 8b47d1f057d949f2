// Runs the built host as a player does: its own process (the game keeps static state), the
// commands on standard input, PlayerPrefs in a file of a fresh temp folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class HostRun
    {
        /// <summary>
        /// The stored state of a phone that has played before: hint closed, touch guide seen.
        /// </summary>
        public static readonly object[] Played = { "HintShowFlag", 1, "TouchGuideFlag", 1 };

        static readonly string Root = Path.Combine(Path.GetTempPath(), "weltavex-tests-" + Guid.NewGuid().ToString("N"));

        static HostRun()
        {
            AppDomain.CurrentDomain.ProcessExit += (o, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
        }

        /// <summary>
        /// A new empty folder, removed when the tests end.
        /// </summary>
        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        public readonly string Prefs;
        public string Output { get; private set; }

        /// <summary>
        /// A fresh PlayerPrefs file, prepared with key/value pairs as the engine writes them
        /// (int, float or string); an object[] among them (e.g. Played) gives its pairs.
        /// </summary>
        public HostRun(params object[] pairs)
        {
            object[] prefs = Flat(pairs).ToArray();
            Prefs = Path.Combine(NewFolder(), "PlayerPrefs.txt");
            var lines = Enumerable.Range(0, prefs.Length / 2).Select(i =>
            {
                object v = prefs[2 * i + 1];
                char type = v is int ? 'i' : v is float ? 'f' : 's';
                return prefs[2 * i] + "\t" + type + "\t" + Convert.ToString(v, CultureInfo.InvariantCulture);
            });
            File.WriteAllLines(Prefs, lines);
        }

        /// <summary>
        /// Story pieces stored as unlocked (and read, if asked).
        /// </summary>
        public static object[] Pieces(bool read, params string[] keys)
        {
            return keys.SelectMany(k => read ? new object[] { k + "_IsUnlocked", 1, k + "_IsRead", 1 } : new object[] { k + "_IsUnlocked", 1 }).ToArray();
        }

        static IEnumerable<object> Flat(object[] items)
        {
            return items.SelectMany(p => p is object[] a ? Flat(a) : new[] { p });
        }

        /// <summary>
        /// Launches the game (a wait until the main menu is up), types the commands (separated by
        /// ';') and returns what it printed.
        /// </summary>
        public string Run(string commands, params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--prefs", Prefs, "--seed", "1" }.Concat(args))
                psi.ArgumentList.Add(a);
            using (Process p = Process.Start(psi))
            {
                var stdout = p.StandardOutput.ReadToEndAsync();
                var stderr = p.StandardError.ReadToEndAsync();
                try
                {
                    foreach (string c in ("wait 6;" + commands).Split(';'))
                        p.StandardInput.WriteLine(c.Trim());
                    p.StandardInput.Close();
                }
                catch (IOException)
                {
                    // the game quit before reading every command
                }
                if (!p.WaitForExit(120000))
                {
                    p.Kill(true);
                    Assert.Fail("the host did not finish in 2 minutes:\n" + stdout.Result);
                }
                Output = stdout.Result;
                Assert.True(p.ExitCode == 0, "exit code " + p.ExitCode + ": " + stderr.Result);
                // A script's exception is logged and the game goes on, as in Unity; none is expected.
                Assert.DoesNotMatch(@"\[log\] \w+Exception", Output);
                return Output;
            }
        }

        /// <summary>
        /// The value stored under key, or null.
        /// </summary>
        public string Stored(string key)
        {
            return File.ReadAllLines(Prefs).Select(l => l.Split('\t')).Where(p => p[0] == key).Select(p => p[2]).FirstOrDefault();
        }

        /// <summary>
        /// Each `screen` the player looked at, in order, its lines without the "[screen] " tag.
        /// </summary>
        public string[] Screens()
        {
            return Output.Split("[screen] status ").Skip(1).Select(s =>
            {
                string[] lines = s.Split('\n');
                return "status " + string.Join("\n", lines.Take(1).Concat(lines.Skip(1).TakeWhile(l => l.StartsWith("[screen] ")).Select(l => l.Substring(9))));
            }).ToArray();
        }

        /// <summary>
        /// How many lines of the output contain text.
        /// </summary>
        public int Count(string text)
        {
            return Output.Split('\n').Count(l => l.Contains(text));
        }
    }
}
