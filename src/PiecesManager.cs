/*
 * Keeps the game's collectible pieces in static, per-theme key lists built once from the GDE data
 * store, and answers queries about which pieces are locked, unlocked, unread or part of the
 * credits ("about") set. Update runs Init on the first frame. Init fills _PieceDataDic and the
 * four theme dictionaries, then derives _CurrCollectTheme, LastUnlockedTheme and _GameEndFlag from
 * the stored unlock state. Afterwards UnlockPiece and ReadPiece change a piece's flags and move
 * its key between the lists, so the lists keep matching the data flags. Most members index the
 * dictionaries directly, so they expect Init to have run first.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using I2.Loc;
using UnityEngine;

namespace Weltavex {
    public class PiecesManager : MonoBehaviour {
        public static int AboutPieceCount {
            get { return _AboutPieceList.Count; }
        }
        /// <summary>
        /// Theme the player has reached in unlock order; Init sets it and UnlockPiece advances it
        /// one step at a time.
        /// </summary>
        public static GameManager.ThemeEnum LastUnlockedTheme;

        /// <summary>
        /// Key of the last DeepSea piece in data order, because the _PieceDic lists keep the order
        /// in which pieces appear in the GDE data.
        /// </summary>
        public static string LastPieceKey {
            get {
                List<string> pieceList = _PieceDic[GameManager.ThemeEnum.DeepSea];
                return pieceList[pieceList.Count - 1];
            }
        }
        /// <summary>
        /// UnlockPiece raises this when it unlocks a piece from a theme other than
        /// LastUnlockedTheme; nothing in this class clears it.
        /// </summary>
        public static bool NewThemeUnlockFlag;
        public static int PieceCount {
            get {
                // EX pieces are left out of the total until LastUnlockedTheme reaches EX.
                if (LastUnlockedTheme != GameManager.ThemeEnum.EX)
                    return _PieceDataDic.Count - _PieceDic[GameManager.ThemeEnum.EX].Count;
                return _PieceDataDic.Count;
            }
        }
        public static Dictionary<string, GDEPieceData> PieceDic {
            get { return _PieceDataDic; }
        }
        public int testLockID;
        public static Dictionary<GameManager.ThemeEnum, List<string>> UnlockedPieceDic {
            get { return _UnlockedPieceDic; }
        }
        public static bool AllPieceUnlocked {
            get {
                // Only the EX theme's locked list decides the result.
                if (_LockedPieceDic[GameManager.ThemeEnum.EX].Count > 0)
                    return false;
                return true;
                
            }
        }
        public static int UnlockedPieceCount {
            get {
                int count = 0;
                List<GameManager.ThemeEnum> themes = new List<GameManager.ThemeEnum>(_UnlockedPieceDic.Keys);

                for (int i = 0; i < themes.Count; i++) {
                    // EX pieces count only after _GameEndFlag is set, which happens once DeepSea
                    // has no locked pieces.
                    if (themes[i] == GameManager.ThemeEnum.EX && !_GameEndFlag)
                        continue;
                    count += _UnlockedPieceDic[themes[i]].Count;
                }

                return count;
            }
        }
        public static void CheckAchievementsStep() {
            // Does nothing until achievements are loaded and Init has filled the theme
            // dictionaries, so it can be called again once both conditions hold.
            if (KPlatformNew.LoadAchievementsFlag && _PieceDic.Count > 0) {
                List<GameManager.ThemeEnum> themes = new List<GameManager.ThemeEnum>(_UnlockedPieceDic.Keys);

                for (int i = 0; i < themes.Count; i++) {
                    if (_UnlockedPieceDic[themes[i]].Count > 0) {
                        // The theme value is cast straight to an achievement value, so the two
                        // enums have to keep matching numbers; the unlocked count is passed as
                        // achievement progress.
                        KPlatformNew.CompleteAchievement((KPlatformNew.AchievementEnum) themes[i], _UnlockedPieceDic[themes[i]].Count);
                        if (themes[i] == GameManager.ThemeEnum.EX) {
                            KLog.Log("CompleteAchievementCurtain");
                            KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Curtain);
                        }
                    }
                }
            }
        }

        public static GDEPieceData GetAbout(int index) {
            return _AboutPieceList[index];
        }
        public static GDEPieceData GetLocked() {
            // Walks forward from _CurrCollectTheme and keeps the advanced theme, so later calls
            // start from there. Returns the first locked key of the first theme that still has
            // locked pieces, or null once EX has none.
            while (_CurrCollectTheme <= GameManager.ThemeEnum.EX && _LockedPieceDic[_CurrCollectTheme] != null) {
                if (_LockedPieceDic[_CurrCollectTheme].Count > 0) {
                    return _PieceDataDic[_LockedPieceDic[_CurrCollectTheme][0]];
                }
                if (_CurrCollectTheme != GameManager.ThemeEnum.EX) {
                    _CurrCollectTheme = ThemeEnumUtils.ThemeAdd(_CurrCollectTheme);
                }
                else
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Reads the GDE store afresh instead of the cached lists and matches the theme's number
        /// against TitleKey; with needUnlocked false, every piece of the theme is returned.
        /// </summary>
        public static List<string> GetPiecesByTheme(GameManager.ThemeEnum theme, bool needUnlocked = true) {
            List<string> keys = new List<string>();
            List<GDEPieceData> list = GDEDataManager.GetAllItems<GDEPieceData>();

            for (int i = 0; i < list.Count; i++) {
                if ((int) theme == list[i].TitleKey) {
                    if ((needUnlocked && list[i].IsUnlocked) || !needUnlocked)
                        keys.Add(list[i].Key);
                }
            }

            return keys;
        }
        public static int GetPieceCount(GameManager.ThemeEnum theme) {
            return _PieceDic[theme].Count;
        }

        public static GDEPieceData GetUnlocked() {
            List<string> unlockedKeys = new List<string>(_PieceDataDic.Keys);

            // Random.Range with int bounds excludes the upper bound, so indexes 0 to Count-1 are
            // picked uniformly across every key in _PieceDataDic.
            return _PieceDataDic[unlockedKeys[UnityEngine.Random.Range(0, unlockedKeys.Count)]];
        }
        public static int GetUnlockedPieceCount(GameManager.ThemeEnum theme) {
            return _UnlockedPieceDic[theme].Count;
        }
        /// <summary>
        /// Gives the theme number of the first unread piece that HaveUnreadPiece finds, or -1 when
        /// nothing is unread.
        /// </summary>
        public static int GetUnreadPieceTheme() {
            string key = HaveUnreadPiece();
            if (KUtils.IsNullOrEmpty(key))
                return -1;
            else
                return _PieceDataDic[key].TitleKey;
        }
        public static bool HavePiece() {
            return _UnlockedPieceDic[GameManager.ThemeEnum.Void].Count > 0;
        }
        /// <summary>
        /// With the default Null theme, every theme is searched in ascending enum order and the
        /// first key of the first non-empty unread list is returned; an empty string means no
        /// unread piece.
        /// </summary>
        public static string HaveUnreadPiece(GameManager.ThemeEnum theme = GameManager.ThemeEnum.Null) {
            if (theme != GameManager.ThemeEnum.Null) {
                if (_UnreadPieceDic[theme].Count > 0)
                    return _UnreadPieceDic[theme][0];
            }
            else {
                List<GameManager.ThemeEnum> themes = new List<GameManager.ThemeEnum>(_UnreadPieceDic.Keys);
                // Sorting fixes the search order so it does not depend on dictionary key order.
                themes.Sort();
                
                for (int i = 0; i < themes.Count; i++) {
                    if (_UnreadPieceDic[themes[i]].Count > 0)
                        return _UnreadPieceDic[themes[i]][0];
                }
                
            }

            return string.Empty;
        }

        public static bool IsPieceUnlocked(string pieceKey) {
            GDEPieceData data = _PieceDataDic[pieceKey];
            if (data == null)
                return false;

            return data.IsUnlocked;
        }

        public static bool IsPieceUnread(string pieceKey) {
            GDEPieceData data = _PieceDataDic[pieceKey];
            if (data == null)
                return true;
            
            return !data.IsRead;
        }
        /// <summary>
        /// Only an unread piece triggers a save and its removal from the unread list, so repeat
        /// calls do nothing.
        /// </summary>
        public static void ReadPiece(string pieceKey) {
            GDEPieceData data = _PieceDataDic[pieceKey];
            if (!data.IsRead) {
                data.IsRead = true;
                Save();
                _UnreadPieceDic[(GameManager.ThemeEnum) data.TitleKey].Remove(pieceKey);
            }
        }
        public static void Save() {
            GDEDataManager.Save();
        }
        /// <summary>
        /// Returns false for an unknown key or an already unlocked piece. Otherwise it flips the
        /// flag, moves the key from the locked list to the unlocked and unread lists, and reports
        /// achievement progress and analytics.
        /// </summary>
        public static bool UnlockPiece(string pieceKey, bool byAD) {
            if (_PieceDataDic.ContainsKey(pieceKey)) {
                GDEPieceData piece = _PieceDataDic[pieceKey];
                if (!piece.IsUnlocked) {
                    GameManager.ThemeEnum theme = (GameManager.ThemeEnum) piece.TitleKey;

                    // LastUnlockedTheme moves forward by one theme step, not to the piece's theme;
                    // for example, with LastUnlockedTheme at A and a piece from the theme after A,
                    // it becomes that next theme.
                    if (piece.TitleKey != (int) LastUnlockedTheme) {
                        NewThemeUnlockFlag = true;
                        LastUnlockedTheme = ThemeEnumUtils.ThemeAdd(LastUnlockedTheme);
                    }

                    _PieceDataDic[pieceKey].IsUnlocked = true;
                    _LockedPieceDic[theme].Remove(pieceKey);
                    _UnlockedPieceDic[theme].Add(pieceKey);
                    AddUnreadPiece(piece);
                    KPlatformNew.CompleteAchievement((KPlatformNew.AchievementEnum) piece.TitleKey, GetUnlockedPieceCount(theme));
                    // Unlocking the last locked DeepSea piece ends the game: it completes the
                    // Curtain and Peace achievements and announces the Zen unlock only the first
                    // time.
                    if (theme == GameManager.ThemeEnum.DeepSea && _LockedPieceDic[theme].Count == 0) {
                        _GameEndFlag = true;
                        KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Curtain);
                        KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Peace);
                        
                        if (!GameManager.ZenUnlockFlag) {
                            GameManager.ZenUnlockFlag = true;
                            MainWidget.UnlockShowFlag = true;
                        }
                    }
                    // Moves _CurrCollectTheme to the lowest theme that still has locked pieces.
                    CheckCurrCollectTheme();
                    AnalyticsManager.CollectAPiece(pieceKey, byAD);
                    return true;
                }
            }

            return false;
        }

        public static bool GameEndFlag {
            get { return _GameEndFlag; }
        }

        private static void AddUnreadPiece(GDEPieceData piece) {
            _UnreadPieceDic[(GameManager.ThemeEnum) piece.TitleKey].Add(piece.Key);
        }
        /// <summary>
        /// If no theme has locked pieces, _CurrCollectTheme keeps its old value.
        /// </summary>
        private static void CheckCurrCollectTheme() {
            List<GameManager.ThemeEnum> themes = new List<GameManager.ThemeEnum>(_LockedPieceDic.Keys);
            themes.Sort();
            
            for (int i = 0; i < themes.Count; i++) {
                if (_LockedPieceDic[themes[i]].Count > 0) {
                    _CurrCollectTheme = themes[i];
                    return;
                }
            }
        }
        /// <summary>
        /// Every theme except Null and Immersion gets an empty list in all four dictionaries, so
        /// those two values are not keys there. A second run would throw on the duplicate Add
        /// calls, so this must run only once.
        /// </summary>
        private static void DicsInit() {
            var pieceThemes = Enum.GetValues(typeof(GameManager.ThemeEnum));
            for (int i = 0; i < pieceThemes.Length; i++) {
                var key = (GameManager.ThemeEnum) pieceThemes.GetValue(i);
                if (key == GameManager.ThemeEnum.Null || key == GameManager.ThemeEnum.Immersion)
                    continue;
                _LockedPieceDic.Add(key, new List<string>());
                _PieceDic.Add(key, new List<string>());
                _UnreadPieceDic.Add(key, new List<string>());
                _UnlockedPieceDic.Add(key, new List<string>());
            }
        }

        /// <summary>
        /// Loads the GDE data and sorts each piece into the theme lists. An empty data set logs an
        /// error and returns before DicsInit, which leaves every dictionary empty.
        /// </summary>
        private static void Init() {
            GDEDataManager.Init("gde_data", false);
            List<GDEPieceData> listPieces = GDEDataManager.GetAllItems<GDEPieceData>();
            if (listPieces.Count == 0) {
                Debug.LogError("数据为空！！");
                return;
            }

            DicsInit();
            
            for (int i = 0; i < listPieces.Count; i++) {
                // Pieces whose TitleKey lies beyond EX are credit entries and are kept only in
                // _AboutPieceList.
                if (listPieces[i].TitleKey <= (int) GameManager.ThemeEnum.EX) {
                    _PieceDataDic.Add(listPieces[i].Key, listPieces[i]);
                    GameManager.ThemeEnum theme = (GameManager.ThemeEnum) listPieces[i].TitleKey;
                    _PieceDic[theme].Add(listPieces[i].Key);
                    TestCheck(listPieces[i]);

                    if (!listPieces[i].IsUnlocked) {
                        _LockedPieceDic[theme].Add(listPieces[i].Key);

                        // The first locked piece in data order sets the collecting theme.
                        // LastUnlockedTheme becomes that theme if an unlocked piece of it came
                        // earlier in the data, otherwise the theme before it; for example, a theme
                        // whose first two pieces are unlocked and whose third is locked gives
                        // LastUnlockedTheme equal to that theme.
                        if (_CurrCollectTheme == GameManager.ThemeEnum.Null) {
                            _CurrCollectTheme = theme;
                            if (_UnlockedPieceDic[theme].Count > 0)
                                LastUnlockedTheme = theme;
                            else
                                LastUnlockedTheme = ThemeEnumUtils.ThemeMinus(theme);
                        }
                    }
                    else {
                        _UnlockedPieceDic[theme].Add(listPieces[i].Key);
                        if (!listPieces[i].IsRead)
                            AddUnreadPiece(listPieces[i]);
                    }
                }
                else {
                    _AboutPieceList.Add(listPieces[i]);
                }
            }

            // Loading saved data in which DeepSea is fully unlocked restores the game-end state.
            if (_LockedPieceDic[GameManager.ThemeEnum.DeepSea].Count == 0) {
                _GameEndFlag = true;
            }

            // When no piece is locked at all, both themes are set to EX.
            if (_CurrCollectTheme == GameManager.ThemeEnum.Null) {
                _CurrCollectTheme = GameManager.ThemeEnum.EX;
                LastUnlockedTheme = GameManager.ThemeEnum.EX;
            }
            
            RefreshArabicAbout();

            // Achievement progress is pushed again from the loaded state.
            CheckAchievementsStep();
        }

        /// <summary>
        /// Appends a localized credit line to each about entry's summary according to its position:
        /// 0 producer, 1 UDesigner, 2 musician, 3 sound designer, 4 and 5 nothing, 6 onward thanks.
        /// Because it appends, each call adds the text again.
        /// </summary>
        private static void RefreshArabicAbout() {
            for (int i = 0; i < _AboutPieceList.Count; i++) {
                string extra = string.Empty;

                switch (i) {
                    case 0: {
                        extra = ScriptLocalizationHelper.Credits.Producer;
                        break;
                    }
                    case 1: {
                        extra = ScriptLocalizationHelper.Credits.UDesigner;
                        break;
                    }
                    case 2: {
                        extra = ScriptLocalizationHelper.Credits.Musician;
                        break;
                    }
                    case 3: {
                        extra = ScriptLocalizationHelper.Credits.SoundDesigner;
                        break;
                    }
                    case 4:
                    case 5:
                        break;
                    default: {
                        extra = ScriptLocalizationHelper.Credits.Thanks;
                        break;
                    }
                }

                _AboutPieceList[i].AbSummary += extra;
            }
        }

        private static void TestCheck(GDEPieceData data) {
        }

        /// <summary>
        /// Init runs lazily on the first Update, and GameManager.InitIdle is called only after the
        /// piece lists exist.
        /// </summary>
        private void Update() {
            if (!_initFlag) {
                Init();
                _initFlag = true;
                GameManager.InitIdle();
            }
        }

        private void Start() {
            _Instance = this;
        }

        #region 可变的变量        
        /// <summary>
        /// Null means no collecting theme has been chosen yet; Init sets it from the first locked
        /// piece.
        /// </summary>
        private static GameManager.ThemeEnum _CurrCollectTheme = GameManager.ThemeEnum.Null;
        #endregion

        #region 只读变量



        /// <summary>
        /// Theme pieces keyed by piece key; credit entries are not included.
        /// </summary>
        private static Dictionary<string, GDEPieceData> _PieceDataDic = new Dictionary<string, GDEPieceData>();
        /// <summary>
        /// Credit entries in data order; GetAbout and RefreshArabicAbout both rely on this index.
        /// </summary>
        private static List<GDEPieceData> _AboutPieceList = new List<GDEPieceData>();

        /// <summary>
        /// Per-theme key lists: a key sits in either the locked list or the unlocked list, and in
        /// the unread list only while it is unlocked and unread.
        /// </summary>
        private static Dictionary<GameManager.ThemeEnum, List<string>> _LockedPieceDic = new Dictionary<GameManager.ThemeEnum, List<string>>();
        private static Dictionary<GameManager.ThemeEnum, List<string>> _PieceDic = new Dictionary<GameManager.ThemeEnum, List<string>>();
        private static Dictionary<GameManager.ThemeEnum, List<string>> _UnlockedPieceDic = new Dictionary<GameManager.ThemeEnum, List<string>>();
        private static Dictionary<GameManager.ThemeEnum, List<string>> _UnreadPieceDic = new Dictionary<GameManager.ThemeEnum, List<string>>();
        private bool _initFlag = false;
        private static bool _GameEndFlag = false;

        private static PiecesManager _Instance;

        #endregion
    }
}
