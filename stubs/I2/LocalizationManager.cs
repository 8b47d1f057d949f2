// Stand-in for I2 Localization's LocalizationManager (the plug-in is not on this machine): the current
// language kept in PlayerPrefs, and the right-to-left fix as plain line reversal with word wrapping.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefsKey = "I2 Language";

        public static string CurrentLanguageCode
        {
            get { return PlayerPrefs.GetString(PrefsKey, "en-US"); }
            set { PlayerPrefs.SetString(PrefsKey, value); }
        }

        public static string ApplyRTLfix(string line)
        {
            return ApplyRTLfix(line, 0, true);
        }

        /// <summary>
        /// Wraps each paragraph at maxCharacters (when above 0) on word boundaries, then reverses every
        /// line so a left-to-right Text shows it right to left. With ignoreNumbers, digit runs keep
        /// their reading order.
        /// </summary>
        public static string ApplyRTLfix(string line, int maxCharacters, bool ignoreNumbers)
        {
            if (string.IsNullOrEmpty(line))
                return line;
            List<string> lines = new List<string>();
            foreach (string paragraph in line.Split('\n'))
            {
                if (maxCharacters > 0)
                    Wrap(paragraph, maxCharacters, lines);
                else
                    lines.Add(paragraph);
            }
            for (int i = 0; i < lines.Count; i++)
                lines[i] = Reverse(lines[i], ignoreNumbers);
            return string.Join("\n", lines);
        }

        static void Wrap(string paragraph, int max, List<string> lines)
        {
            StringBuilder curr = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                string w = word;
                if (curr.Length > 0 && curr.Length + 1 + w.Length > max)
                {
                    // The space at the wrap stays at the line's end: reversed, a break is "\n ".
                    lines.Add(curr.Append(' ').ToString());
                    curr.Clear();
                }
                // A word longer than a line is cut into line-sized pieces.
                while (w.Length > max)
                {
                    lines.Add(w.Substring(0, max));
                    w = w.Substring(max);
                }
                if (curr.Length > 0)
                    curr.Append(' ');
                curr.Append(w);
            }
            lines.Add(curr.ToString());
        }

        static string Reverse(string s, bool keepNumbers)
        {
            char[] chars = s.ToCharArray();
            System.Array.Reverse(chars);
            if (keepNumbers)
            {
                for (int i = 0; i < chars.Length; i++)
                {
                    if (!char.IsDigit(chars[i]))
                        continue;
                    int end = i;
                    while (end + 1 < chars.Length && char.IsDigit(chars[end + 1]))
                        end++;
                    System.Array.Reverse(chars, i, end - i + 1);
                    i = end;
                }
            }
            return new string(chars);
        }
    }
}
