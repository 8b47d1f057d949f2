// Stand-in for I2 Localization's ScriptLocalization (the plug-in is not on this machine): terms are
// read from the project's language source, Resources/I2Languages.json (term -> language code -> text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, Dictionary<string, string>> _Terms;

        /// <summary>
        /// Text of the term in the current language, or null when the term or its translation is
        /// missing. Arabic is RTL-fixed when FixForRTL is set.
        /// </summary>
        public static string Get(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            if (_Terms == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
                _Terms = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
            }
            string code = LocalizationManager.CurrentLanguageCode;
            Dictionary<string, string> texts;
            string text;
            if (Term == null || !_Terms.TryGetValue(Term, out texts) || !texts.TryGetValue(code, out text))
                return null;
            if (FixForRTL && code == "ar")
                text = LocalizationManager.ApplyRTLfix(text, maxLineLengthForRTL, ignoreRTLnumbers);
            return text;
        }
    }
}
