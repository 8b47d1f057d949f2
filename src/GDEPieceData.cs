/*
 * Holds one story piece: its theme key, its teller and eight sets of content and summary texts,
 * all filled by LoadFromDict from a dictionary of field names to values. Two flags live in backing
 * fields and are written through GDEDataManager each time their setters run. LoadFromDict sets Key
 * first, because the stored flag names are built from it. It fills the backing fields directly, so
 * loading reads storage but writes nothing back. Any field missing from the dictionary, or null
 * there, comes out as its type's default through Get.
 */
using System;
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// One story piece of the "Piece" schema. IsUnlocked and IsRead are saved through
    /// GDEDataManager, so they survive a restart; the texts come from the data file.
    /// </summary>
    public class GDEPieceData : IGDEData
    {
        #region Persisted

        /// <summary>
        /// These are assigned directly in LoadFromDict, bypassing the setters, so a load never
        /// writes to storage.
        /// </summary>
        private bool _isUnlocked;
        private bool _isRead;

        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            // Every set writes to storage, even when the value is unchanged.
            set
            {
                _isUnlocked = value;
                // The stored name is Key plus a suffix, so pieces with different Keys keep
                // separate flags.
                GDEDataManager.SetBool(Key + "_IsUnlocked", value);
            }
        }

        public bool IsRead
        {
            get { return _isRead; }
            set
            {
                _isRead = value;
                GDEDataManager.SetBool(Key + "_IsRead", value);
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Theme: 0 Void, 1 Tunnel, 2 DeepSea, 8 EX; above 8 a credits (About) piece.
        /// </summary>
        public int TitleKey { get; set; }
        /// <summary>
        /// Who tells the piece: 0, 1 or 2, the book's border art.
        /// </summary>
        public int Character { get; set; }
        public string EnglishContent1 { get; set; }
        public string EnglishContent2 { get; set; }
        public string EnglishSummary { get; set; }
        public string ChineseContent1 { get; set; }
        public string ChineseContent2 { get; set; }
        public string ChineseSummary { get; set; }
        public string TraditionalContent1 { get; set; }
        public string TraditionalContent2 { get; set; }
        public string TraditionalSummary { get; set; }
        public string ptBRContent1 { get; set; }
        public string ptBRContent2 { get; set; }
        public string ptBRSummary { get; set; }
        public string ruContent1 { get; set; }
        public string ruContent2 { get; set; }
        public string ruSummary { get; set; }
        public string ukContent1 { get; set; }
        public string ukContent2 { get; set; }
        public string ukSummary { get; set; }
        public string AbContent1 { get; set; }
        public string AbContent2 { get; set; }
        public string AbSummary { get; set; }
        public string HuContent1 { get; set; }
        public string HuContent2 { get; set; }
        public string HuSummary { get; set; }

        #endregion
        #region Load

        /// <summary>
        /// Key must be assigned before the flag lookups below, since their stored names are built
        /// from it.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            Key = dataKey;
            TitleKey = Get<int>(dict, "TitleKey");
            Character = Get<int>(dict, "Character");
            EnglishContent1 = Get<string>(dict, "EnglishContent1");
            EnglishContent2 = Get<string>(dict, "EnglishContent2");
            EnglishSummary = Get<string>(dict, "EnglishSummary");
            ChineseContent1 = Get<string>(dict, "ChineseContent1");
            ChineseContent2 = Get<string>(dict, "ChineseContent2");
            ChineseSummary = Get<string>(dict, "ChineseSummary");
            TraditionalContent1 = Get<string>(dict, "TraditionalContent1");
            TraditionalContent2 = Get<string>(dict, "TraditionalContent2");
            TraditionalSummary = Get<string>(dict, "TraditionalSummary");
            ptBRContent1 = Get<string>(dict, "ptBRContent1");
            ptBRContent2 = Get<string>(dict, "ptBRContent2");
            ptBRSummary = Get<string>(dict, "ptBRSummary");
            ruContent1 = Get<string>(dict, "ruContent1");
            ruContent2 = Get<string>(dict, "ruContent2");
            ruSummary = Get<string>(dict, "ruSummary");
            ukContent1 = Get<string>(dict, "ukContent1");
            ukContent2 = Get<string>(dict, "ukContent2");
            ukSummary = Get<string>(dict, "ukSummary");
            AbContent1 = Get<string>(dict, "AbContent1");
            AbContent2 = Get<string>(dict, "AbContent2");
            AbSummary = Get<string>(dict, "AbSummary");
            HuContent1 = Get<string>(dict, "HuContent1");
            HuContent2 = Get<string>(dict, "HuContent2");
            HuSummary = Get<string>(dict, "HuSummary");
            // The saved flags win over the file's starting values.
            _isUnlocked = GDEDataManager.GetBool(Key + "_IsUnlocked", Get<bool>(dict, "IsUnlocked"));
            // The file's IsRead is only the fallback that GetBool returns when nothing has been
            // saved under this name yet.
            _isRead = GDEDataManager.GetBool(Key + "_IsRead", Get<bool>(dict, "IsRead"));
        }

        /// <summary>
        /// Reads one field converted to T. For example, a boxed long 3 under "TitleKey" comes back
        /// as int 3.
        /// </summary>
        private static T Get<T>(Dictionary<string, object> dict, string field)
        {
            object value;
            // A null dictionary, an absent field or a null value all give default(T): 0 for ints,
            // false for bools, null for strings.
            if (dict == null || !dict.TryGetValue(field, out value) || value == null) return default(T);
            // A value that Convert.ChangeType cannot turn into T throws here instead of falling
            // back to the default, and the exception leaves LoadFromDict partway through.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        #endregion
    }
}
