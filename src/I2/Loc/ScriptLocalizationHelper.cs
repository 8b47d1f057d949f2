/*
 * Wraps the I2 localization lookups. When the current language code is exactly "ar", lookups pass
 * three extra arguments to ScriptLocalization.Get; for any other language they pass only the key
 * and true. The nested static classes turn fixed "Category/Name" keys into properties, and each
 * read does a fresh lookup. The two hint properties skip the table for Arabic and return fixed
 * Arabic text instead.
 */
using UnityEngine;

namespace I2.Loc
{
    public class ScriptLocalizationHelper
    {
        /// <summary>
        /// Every nested property goes through this method, so a change to language-specific lookup
        /// is made here once. The match is exact, so a code such as "ar-SA" takes the else branch.
        /// </summary>
        public static string Get (string key)
        {
            if(LocalizationManager.CurrentLanguageCode == "ar")
            {
                return ScriptLocalization.Get(key, true, 0, true);
            }
            else
            {
                return ScriptLocalization.Get(key, true);
            }
        }

        /// <summary>
        /// For Arabic this returns the literal below, and any Arabic entry for "BuyFailHint" in the
        /// table is never read. Other languages call ScriptLocalization.Get directly rather than
        /// the helper Get above.
        /// </summary>
        public static string BuyFailHint
        {
            get
            {
                if (LocalizationManager.CurrentLanguageCode == "ar")
                {
                    return "فشل الدفع، الرجاء إعادة المحاولة لاحقا";
                }
                return ScriptLocalization.Get("BuyFailHint");
            }
        }

        /// <summary>
        /// The key is the category plus the property name, for example "Book/T1". Each read looks
        /// it up again, so the text follows the language that is active at the moment of reading.
        /// </summary>
        public static class Book
        {
            public static string AD { get { return ScriptLocalizationHelper.Get("Book/AD"); } }
            public static string T1 { get { return ScriptLocalizationHelper.Get("Book/T1"); } }
            public static string T2 { get { return ScriptLocalizationHelper.Get("Book/T2"); } }
            public static string T3 { get { return ScriptLocalizationHelper.Get("Book/T3"); } }
            public static string TX { get { return ScriptLocalizationHelper.Get("Book/TX"); } }
        }

        public static class Credits
        {
            public static string Musician { get { return ScriptLocalizationHelper.Get("Credits/Musician"); } }
            public static string Producer { get { return ScriptLocalizationHelper.Get("Credits/Producer"); } }
            public static string SoundDesigner { get { return ScriptLocalizationHelper.Get("Credits/SoundDesigner"); } }
            public static string Thanks { get { return ScriptLocalizationHelper.Get("Credits/Thanks"); } }
            public static string UDesigner { get { return ScriptLocalizationHelper.Get("Credits/UDesigner"); } }
        }
        public static class Guide
        {
            public static string CannotInput { get { return ScriptLocalizationHelper.Get("Guide/CannotInput"); } }
            public static string Down { get { return ScriptLocalizationHelper.Get("Guide/Down"); } }
            public static string GuideHint { get { return ScriptLocalizationHelper.Get("Guide/GuideHint"); } }
            public static string Left { get { return ScriptLocalizationHelper.Get("Guide/Left"); } }
            public static string Right { get { return ScriptLocalizationHelper.Get("Guide/Right"); } }
            public static string Up { get { return ScriptLocalizationHelper.Get("Guide/Up"); } }
        }

        public static class Zen
        {
            public static string AD { get { return ScriptLocalizationHelper.Get("Zen/AD"); } }
            public static string Buy { get { return ScriptLocalizationHelper.Get("Zen/Buy"); } }
            public static string BuyHint { get { return ScriptLocalizationHelper.Get("Zen/BuyHint"); } }
            public static string NoAD { get { return ScriptLocalizationHelper.Get("Zen/NoAD"); } }
            public static string ZenCN { get { return ScriptLocalizationHelper.Get("Zen/ZenCN"); } }
            public static string ZenHint { get { return ScriptLocalizationHelper.Get("Zen/ZenHint"); } }
        }

        /// <summary>
        /// Unlike the nested classes, this key has no category prefix.
        /// </summary>
        public static string Drive
        {
            get
            {
                return Get("Drive");
            }
        }

        /// <summary>
        /// Uses the same pattern as BuyFailHint: fixed Arabic text for "ar", a direct table lookup
        /// for every other language.
        /// </summary>
        public static string EscapeHint
        {
            get
            {
                if (LocalizationManager.CurrentLanguageCode == "ar")
                {
                    return "اضغط مرة أخرى للخروج";
                }
                return ScriptLocalization.Get("EscapeHint");
            }
        }

    }
}
