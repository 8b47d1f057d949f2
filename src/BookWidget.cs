/*
 * Displays a book of unlocked text pieces grouped by theme, with one bookmark per theme, a row of
 * page dots, a read-mode overlay and a rewarded-video button that unlocks one more piece. Open
 * picks the starting theme and restores today's video count from PlayerPrefs, then calls
 * ChangeTheme. ChangeTheme runs DataRefresh, then BookmarkRefresh, then ShowBook (directly or
 * after HideBook); ShowBook's fade completion calls BookRefresh, which moves the dot highlight and
 * has BookTextRefresh fill the localized text. Swipes page through pieces via PageTurn, and a
 * double tap on tapCollider enters read mode. Start must run before Open, since it fills
 * _bookmarkDic and builds the page dots.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Data;
using DG.Tweening;
using System;
using System.Collections.Generic;
using I2.Loc;
using VacuumShaders.CurvedWorld;
using GameDataEditor;

namespace Weltavex
{
    public class BookWidget : MonoBehaviour
    {
        /// <summary>
        /// Daily cap on completed video views: when _lastVideoTime reaches this on the same day as
        /// _lastVideoDate, VideoButtonRefresh shows the no-ad label and removes the click listener.
        /// </summary>
        public int maxVideoTime = 2;
        /// <summary>
        /// Page-dot layout used by CreatePointList: dots 0–9 start at leftPointStart and dots 10–19
        /// at rightPointStart, spaced pointInterval apart at height pointY; for example dot 3 sits
        /// at x = -307 + 3 * 27 = -226.
        /// </summary>
        public float pointInterval = 27;
        public float pointY = -229;
        public float leftPointStart = -307;
        public float rightPointStart = 62;
        /// <summary>
        /// Line width passed to ApplyRTLfix when wrapping Arabic text for the two book pages.
        /// </summary>
        public int arabicMaxPreLine = 39;     //阿拉伯语
        /// <summary>
        /// Line width passed to ApplyRTLfix when wrapping Arabic text for the single read-mode
        /// text.
        /// </summary>
        public int arabicReadMaxPreLine = 100;     //阿拉伯语

        /// <summary>
        /// Assigned in Start, so it is only valid once this component has started.
        /// </summary>
        public static BookWidget Instance;
        public CanvasGroup bookCG;
        public List<CanvasGroup> bookmarkCGList;
        public Text content1Text;
        public Text content2Text;
        public Text summaryText;
        public Button videoButton;
        public Image border1;
        public Image border2;
        public Sprite manCorner;
        public Sprite womanCorner;
        public Sprite thirdBorder;
        public Sprite point;
        public Sprite pointDark;
        public Sprite pointLight;
        public CanvasGroup textCG;
        public Transform bookBG;
        public GameObject guideBtn;
        public RectTransform lAnchor;
        public CanvasGroup readModeCG;
        public Text readSummaryText;
        public Text readContentText;
        public Image readBorder1;
        public Image readBorder2;
        public Collider tapCollider;

        /// <summary>
        /// Theme to bookmark CanvasGroup map, filled in Start from bookmarkCGList in the order
        /// Void, Tunnel, DeepSea, EX, so that list needs at least four entries.
        /// </summary>
        private Dictionary<GameManager.ThemeEnum, CanvasGroup> _bookmarkDic = new Dictionary<GameManager.ThemeEnum, CanvasGroup>();
        /// <summary>
        /// Page-dot images created by CreatePointList, indexed by piece position within the current
        /// theme.
        /// </summary>
        private List<Image> _pointList = new List<Image>();

        private CanvasGroup _cg;
        /// <summary>
        /// Index into _currPieceList of the piece currently shown; it also indexes _pointList.
        /// </summary>
        private int _currPieceIndex;
        private List<string> _currPieceList;
        /// <summary>
        /// Index of the piece whose dot is highlighted; -1 means nothing is shown yet in this
        /// theme, which makes BookRefresh fill the text at once instead of fading out first.
        /// </summary>
        private int _lastPieceIndex;
        /// <summary>
        /// Reset to Null by Open so the first ChangeTheme shows the book directly, without the hide
        /// animation.
        /// </summary>
        private GameManager.ThemeEnum _lastTheme;
        /// <summary>
        /// Number of completed videos on _lastVideoDate, persisted under "PieceVideoTime".
        /// </summary>
        private int _lastVideoTime;
        private WSwipeRecognizer<WSwipeData> _swipeRec;
        private GameManager.ThemeEnum _theme;
        /// <summary>
        /// Day of the last counted video, persisted as a tick count under "PieceVideoTrick".
        /// </summary>
        private DateTime _lastVideoDate;
        /// <summary>
        /// Set in Open and cleared after the guide animation plays once in BookTextRefresh.
        /// </summary>
        private bool _guideFlag;
        private UnityRandom _random = new UnityRandom();
        /// <summary>
        /// While true, the read-mode overlay is up and SwipeCallback ignores swipes.
        /// </summary>
        private bool _readModeFlag;
        private WTapUpRecognizer<WTapUpData> _tapRec;
        /// <summary>
        /// Time, position and count of the first tap, used by BookTapUpCB for double-tap detection.
        /// </summary>
        private float _lastTapTime;
        private Vector2 _lastTapPos;
        private int _tapCount;

        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            // Passing false hides the book without chaining ShowBook afterwards.
            HideBook(false);
            _cg.blocksRaycasts = false;
            // Open registers both recognizers again, so Open and Close calls must alternate or
            // recognizers pile up.
            WInputController.RemoveRecognizer(_swipeRec);
            AudioManager.PlayBookClose();
            // Drops read mode if it was on, so the overlay is not still up the next time the book
            // opens.
            ReadShieldClicked();
            WInputController.RemoveRecognizer(_tapRec);
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;
            _swipeRec = WSwipeRecognizer<WSwipeData>.Register(SwipeCallback, false);
            AudioManager.PlayBookOpen();
            // -1 means no theme has an unread piece; otherwise the book opens on the theme that
            // holds one.
            int unreadPieceTheme = PiecesManager.GetUnreadPieceTheme();
            if (unreadPieceTheme == -1)
            {
                _theme = RenderManager.CurrTheme;
            }
            else
            {
                _theme = (GameManager.ThemeEnum)unreadPieceTheme;
            }
            _lastTheme = GameManager.ThemeEnum.Null;
            // The stored value is a tick count string; the default "0" becomes a DateTime at tick
            // zero.
            string videoDateStr = PlayerPrefs.GetString("PieceVideoTrick", "0");
            _lastVideoDate = new DateTime(videoDateStr.ToLong());
            // When the stored day differs from today, the count restarts at 0 in both memory and
            // PlayerPrefs.
            if (_lastVideoDate.Day != DateTime.Now.Day)
            {
                PlayerPrefs.SetInt("PieceVideoTime", 0);
                _lastVideoTime = 0;
            }
            else
            {
                _lastVideoTime = PlayerPrefs.GetInt("PieceVideoTime", 0);
            }
            // Re-centres the background, which BookRandomMove drifts around while the book is
            // shown.
            bookBG.localPosition = Vector2.zero;
            // Runs after _lastVideoTime and _lastVideoDate are restored above, because the button
            // state depends on both.
            VideoButtonRefresh();
            ChangeTheme();
            TextSetting();
            // The guide shows only if more than one piece is unlocked and it has never been shown
            // before; BookTextRefresh consumes the flag.
            _guideFlag = PiecesManager.UnlockedPieceCount > 1 &&
                PlayerPrefs.GetInt("BookGuideFlag", 0) == 0;
            KPlatformNew.CheckVideoAD();
            _tapRec = WTapUpRecognizer<WTapUpData>.Register(BookTapUpCB, 1);
            // Uses the UI canvas camera so tap hits can be compared against tapCollider.
            _tapRec.SetCamera(UIManager.Canvas.worldCamera);
        }

        /// <summary>
        /// Entered from a double tap; read mode only opens for Russian and Arabic, and other
        /// languages ignore the gesture.
        /// </summary>
        private void BookButtonClicked()
        {
            if (!_readModeFlag)
            {
                if (LocalizationManager.CurrentLanguageCode == "ru" ||
                    LocalizationManager.CurrentLanguageCode == "ar")
                {
                    readModeCG.DOFade(1, 0.5f);
                    readModeCG.blocksRaycasts = true;
                    _readModeFlag = true;
                }
            }
        }

        private void BookmarkRefresh()
        {
            // Keys are copied into a list so the loop can index them and look each one up in the
            // dictionary again.
            List<GameManager.ThemeEnum> themeList = new List<GameManager.ThemeEnum>(_bookmarkDic.Keys);
            for (int i = 0; i < themeList.Count; i++)
            {
                // Declared inside the loop, so each click delegate captures its own theme rather
                // than the last one.
                GameManager.ThemeEnum theme = themeList[i];
                Button btn = _bookmarkDic[theme].GetComponentInChildren<Button>();
                // Cleared first so that repeated refreshes do not stack up duplicate click
                // callbacks.
                btn.onClick.RemoveAllListeners();
                // Themes with unlocked pieces are clickable, at full alpha if current and 0.5
                // otherwise; EX with none is hidden (alpha 0); other empty themes show at 0.2 with
                // no listener.
                if (PiecesManager.UnlockedPieceDic[theme].Count > 0)
                {
                    btn.onClick.AddListener(delegate
                    {
                        ButtonClickCallback(theme);
                    });
                    if (_theme == theme)
                    {
                        _bookmarkDic[theme].alpha = 1;
                    }
                    else
                    {
                        _bookmarkDic[theme].alpha = 0.5f;
                    }
                }
                else if (theme == GameManager.ThemeEnum.EX)
                {
                    _bookmarkDic[theme].alpha = 0;
                }
                else
                {
                    _bookmarkDic[theme].alpha = 0.2f;
                }
            }
        }

        /// <summary>
        /// Endless drift: the tween moves bookBG at constant speed to a random point scaled by 7,
        /// taking distance * 0.4 seconds (5 units takes 2 s), then calls itself again.
        /// BookRefresh's DOKill stops the loop.
        /// </summary>
        private void BookRandomMove()
        {
            Vector2 vec = _random.PointInADisk() * 7;
            bookBG.DOLocalMove(vec, Vector3.Distance(vec, bookBG.localPosition) * 0.4f).
                SetEase(Ease.Linear).OnComplete(BookRandomMove);
        }

        private void BookRefresh()
        {
            // With a piece already shown, the text fades out before being replaced, and the old
            // dot goes back to the normal sprite. On the first show of a theme, the text is hidden
            // at once and filled immediately.
            if (_lastPieceIndex >= 0)
            {
                textCG.DOFade(0, 0.3f).OnComplete(BookTextRefresh);
                _pointList[_lastPieceIndex].sprite = point;
                _pointList[_lastPieceIndex].SetNativeSize();
            }
            else
            {
                textCG.alpha = 0;
                BookTextRefresh();
            }
            _pointList[_currPieceIndex].sprite = pointLight;
            _pointList[_currPieceIndex].SetNativeSize();
            _lastPieceIndex = _currPieceIndex;
            // Kills the running drift before restarting it, so two move loops never run on bookBG.
            bookBG.DOKill();
            BookRandomMove();
        }

        /// <summary>
        /// Double-tap detection on tapCollider. The first tap stores its time and position. A
        /// second tap that WInputController.IsStay treats as staying near the first enters read
        /// mode. A tap more than 0.5 s after the stored one starts over.
        /// </summary>
        private void BookTapUpCB(WTapUpData data)
        {
            if (data.inputDataDic[0].hit.collider == tapCollider)
            {
                if (_tapCount > 0 && Time.realtimeSinceStartup - _lastTapTime > 0.5f)
                {
                    _tapCount = 0;
                }
                if (_tapCount == 0)
                {
                    _lastTapTime = Time.realtimeSinceStartup;
                    _tapCount++;
                    _lastTapPos = data.inputDataDic[0].pos;
                }
                else
                {
                    if (WInputController.IsStay(_lastTapPos, data.inputDataDic[0].pos))
                    {
                        BookButtonClicked();
                        _tapCount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fades the text back in and marks the piece read on first view. It fills both pages and
        /// the summary for the current language, mirrors them into the read-mode texts, then sets
        /// the border sprites and the one-time guide.
        /// </summary>
        private void BookTextRefresh()
        {
            textCG.DOFade(1, 0.5f);
            GDEPieceData pieceData = PiecesManager.PieceDic[_currPieceList[_currPieceIndex]];
            if (!pieceData.IsRead)
            {
                PiecesManager.ReadPiece(pieceData.Key);
            }
            string contentStr = string.Empty;
            // No default branch: a language code not listed leaves the previous texts in place.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "en-US":
                    content1Text.text = pieceData.EnglishContent1;
                    content2Text.text = pieceData.EnglishContent2;
                    summaryText.text = pieceData.EnglishSummary;                 
                    break;
                case "zh-CN":
                    // Chinese first paragraphs get two U+3000 ideographic spaces as a first-line
                    // indent.
                    content1Text.text = "\u3000\u3000" + pieceData.ChineseContent1;
                    content2Text.text = pieceData.ChineseContent2;
                    summaryText.text = pieceData.ChineseSummary;
                    break;
                case "zh-TW":
                    content1Text.text = "\u3000\u3000" + pieceData.TraditionalContent1;
                    content2Text.text = pieceData.TraditionalContent2;
                    summaryText.text = pieceData.TraditionalSummary;
                    break;
                case "pt-BR":
                    content1Text.text = pieceData.ptBRContent1;
                    content2Text.text = pieceData.ptBRContent2;
                    summaryText.text = pieceData.ptBRSummary;
                    break;
                case "ru":
                    content1Text.text = pieceData.ruContent1;
                    content2Text.text = pieceData.ruContent2;
                    summaryText.text = pieceData.ruSummary;
                    break;
                case "uk":
                    content1Text.text = pieceData.ukContent1;
                    content2Text.text = pieceData.ukContent2;
                    summaryText.text = pieceData.ukSummary;
                    break;
                case "ar":
                    // All Arabic text comes from AbContent1, wrapped at arabicMaxPreLine. It is
                    // split at the index KUtils.IndexOfCertain returns for "\n" and 10, with page
                    // two starting two characters after that index.
                    contentStr = LocalizationManager.ApplyRTLfix(pieceData.AbContent1, arabicMaxPreLine, true);
                    int index = KUtils.IndexOfCertain(contentStr, "\n", 10);
                    content1Text.text = contentStr.Substring(0, index);
                    content2Text.text = contentStr.Substring(index + 2, contentStr.Length - index - 2);
                    summaryText.text = LocalizationManager.ApplyRTLfix(pieceData.AbSummary);                 
                    break;
                case "hu":
                    content1Text.text = pieceData.HuContent1;
                    content2Text.text = pieceData.HuContent2;
                    summaryText.text = pieceData.HuSummary;
                    break;
            }

            if (LocalizationManager.CurrentLanguageCode == "ar")
            {
                // Read mode shows the Arabic text as one block, rewrapped to the wider
                // arabicReadMaxPreLine and right-aligned like the pages.
                string readStr = LocalizationManager.ApplyRTLfix(pieceData.AbContent1, arabicReadMaxPreLine, true);
                content1Text.alignment = content2Text.alignment = readContentText.alignment = TextAnchor.UpperRight;
                readContentText.text = readStr;
            }
            else
            {
                content1Text.alignment = content2Text.alignment = readContentText.alignment = TextAnchor.UpperLeft;
                // For left-to-right languages, read mode simply joins the two page texts.
                readContentText.text = content1Text.text + content2Text.text;
            }
            readSummaryText.text = summaryText.text;
      

            // Character picks the border style: 0 the woman corner, 1 the man corner, 2 the third
            // border; any other value keeps the previous sprites.
            switch (pieceData.Character)
            {
                case 0:
                    BorderRefresh(womanCorner);
                    break;
                case 1:
                    BorderRefresh(manCorner);
                    break;
                case 2:
                    BorderRefresh(thirdBorder);
                    break;
            }

            if (_guideFlag)
            {
                guideBtn.SetActive(true);
                guideBtn.GetComponent<Animator>().Play("Guide");
                _guideFlag = false;
                // Persisted so the guide never plays again, even in later sessions.
                PlayerPrefs.SetInt("BookGuideFlag", 1);
            }
        }

        /// <summary>
        /// Applies the same sprite to both page borders and both read-mode borders, so the two
        /// views stay matched.
        /// </summary>
        private void BorderRefresh(Sprite s)
        {
            border1.sprite = s;
            border2.sprite = s;
            readBorder1.sprite = s;
            readBorder2.sprite = s;
        }

        private void ButtonClickCallback(GameManager.ThemeEnum theme)
        {
            // Clicking the bookmark of the theme already shown does nothing, with no page-turn
            // sound and no reload.
            if (theme != _theme)
            {
                _theme = theme;
                AudioManager.PlayPageTurn();
                ChangeTheme();
            }
        }

        private void ChangeTheme()
        {
            DataRefresh();
            // Set after DataRefresh so BookRefresh will not try to restore a dot from the previous
            // theme.
            _lastPieceIndex = -1;
            BookmarkRefresh();
            if (_lastTheme != GameManager.ThemeEnum.Null)
            {
                // Switching theme while open plays the hide animation first; HideBook(true) chains
                // ShowBook when the text fade ends.
                HideBook(true);
            }
            else
            {
                ShowBook();
            }
            _lastTheme = _theme;
        }

        private void CreatePointList()
        {
            // Creates 20 dots, 10 per page; PointRefresh later hides any beyond the theme's piece
            // count.
            for (int i = 0; i < 20; i++)
            {
                Image img = KTransform.InstantiateGO(i.ToString(), bookBG).AddComponent<Image>();
                float value = 0;
                if (i < 10)
                {
                    value = leftPointStart + i * pointInterval;
                }
                else
                {
                    value = rightPointStart + (i - 10) * pointInterval;
                }
                RectTransform rt = img.rectTransform;
                rt.anchoredPosition = new Vector2(value, pointY);
                _pointList.Add(img);
            }
        }

        /// <summary>
        /// Chooses the piece to open on: the first unread piece in the theme, otherwise the last
        /// unlocked one (4 unlocked gives index 3). If the unread id is not in the list,
        /// _currPieceIndex keeps its previous value.
        /// </summary>
        private void DataRefresh()
        {
            _currPieceList = PiecesManager.GetPiecesByTheme(_theme);
            string unreadID = PiecesManager.HaveUnreadPiece(_theme);
            if (unreadID.IsNullOrEmpty())
            {
                _currPieceIndex = PiecesManager.GetUnlockedPieceCount(_theme) - 1;
            }
            else
            {
                for (int i = 0; i < _currPieceList.Count; i++)
                {
                    if (_currPieceList[i] == unreadID)
                    {
                        _currPieceIndex = i;
                        break;
                    }
                }
            }
        }

        private void HideBook(bool openFlag)
        {
            // The book fades in 0.15 s and squashes to (0.2, 0.8) over 0.3 s, while the text fades
            // over the same 0.3 s that triggers ShowBook.
            bookCG.DOFade(0, 0.15f);
            var tween = textCG.DOFade(0, 0.3f);
            if (openFlag)
            {
                tween.OnComplete(ShowBook);
            }
            bookCG.transform.DOScale(new Vector3(0.2f, 0.8f), 0.3f);
        }

        private void PageTurn(int pageAdd)
        {
            // Bounds check. Forward needs index < Count - pageAdd, so with 5 pieces and +1 the
            // index moves from 3 to 4 but not past 4. Backward needs index >= -pageAdd, so with -1
            // the index can go no lower than 0.
            if (pageAdd > 0 && _currPieceIndex < _currPieceList.Count - pageAdd ||
                pageAdd < 0 && _currPieceIndex >= -pageAdd)
            {
                _currPieceIndex += pageAdd;
                AudioManager.PlayPageTurn();
                BookRefresh();
            }
        }

        private void PointRefresh()
        {
            for (int i = 0; i < _pointList.Count; i++)
            {
                // Dots past the theme's total piece count are hidden; visible dots beyond
                // _currPieceList use the dark sprite.
                _pointList[i].gameObject.SetActive(i < PiecesManager.GetPieceCount(_theme));
                if (i < _currPieceList.Count)
                {
                    _pointList[i].sprite = point;
                }
                else
                {
                    _pointList[i].sprite = pointDark;
                }
                _pointList[i].SetNativeSize();
            }
        }

        /// <summary>
        /// Closes the read-mode overlay if it is up. It is bound to the overlay's button in Start
        /// and also called by Close.
        /// </summary>
        private void ReadShieldClicked()
        {
            if (_readModeFlag)
            {
                readModeCG.DOFade(0, 0.5f);
                readModeCG.blocksRaycasts = false;
                _readModeFlag = false;
            }
        }

        private void ShowBook()
        {
            PointRefresh();
            // The book starts transparent and at (0.6, 0.95) scale, then after 0.1 s fades in and
            // grows to full size over 0.4 s; the fade's completion calls BookRefresh to fill the
            // text.
            bookCG.alpha = 0;
            bookCG.DOFade(1, 0.4f).OnComplete(BookRefresh).SetDelay(0.1f);
            // Stops any HideBook squash still running so it cannot override the scale set next.
            bookCG.transform.DOKill();
            bookCG.transform.localScale = new Vector2(0.6f, 0.95f);
            bookCG.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutSine).SetDelay(0.1f);
        }

        private void SwipeCallback(WSwipeData data)
        {
            if (!_readModeFlag)
            {
                // A left swipe moves to the next piece and a right swipe to the previous one.
                if (data.direction4 == WInputController.Direction4Enum.LEFT)
                {
                    PageTurn(1);
                }
                else if (data.direction4 == WInputController.Direction4Enum.RIGHT)
                {
                    PageTurn(-1);
                }
            }
        }

        /// <summary>
        /// Sets text box sizes, font sizes and line spacing for the current language. Unlisted
        /// languages get the zero defaults declared here. Open calls it after ChangeTheme.
        /// </summary>
        private void TextSetting()
        {
            Vector2 size = Vector2.zero;
            Vector2 size2 = Vector2.zero;
            Vector2 pos = Vector2.zero;
            int fSize = 0;
            int fSize2 = 0;
            float lineHeight = 0;
            int adFSize = 0;
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "en-US":
                    size = new Vector2(260, 330);
                    fSize = 25;
                    lineHeight = 1.2f;

                    pos = new Vector2(186, -15);
                    size2 = new Vector2(290, 390);
                    fSize2 = 28;
                    adFSize = 22;
                    break;
                case "zh-CN":
                    size = new Vector2(260, 330);
                    fSize = 22;
                    lineHeight = 1.4f;

                    pos = new Vector2(186, -14);
                    size2 = new Vector2(290, 390);
                    fSize2 = 24;
                    adFSize = 22;
                    break;
                case "zh-TW":
                    size = new Vector2(260, 330);
                    fSize = 22;
                    lineHeight = 1.4f;

                    pos = new Vector2(186, -14);
                    size2 = new Vector2(290, 390);
                    fSize2 = 24;
                    adFSize = 22;
                    break;
                case "pt-BR":
                case "hu":
                    size = new Vector2(290, 330);
                    fSize = 18;
                    lineHeight = 1;

                    pos = new Vector2(186, -14);
                    size2 = new Vector2(290, 390);
                    fSize2 = 20;
                    adFSize = 16;
                    break;
                case "ru":
                    size = new Vector2(290, 330);
                    fSize = 16;
                    lineHeight = 1;

                    pos = new Vector2(186, 9);
                    size2 = new Vector2(290, 410);
                    fSize2 = 18;
                    adFSize = 16;
                    break;
                case "uk":
                    size = new Vector2(290, 330);
                    fSize = 18;
                    lineHeight = 1;

                    pos = new Vector2(186, -14);
                    size2 = new Vector2(290, 390);
                    fSize2 = 19;
                    adFSize = 16;
                    break;
                case "ar":
                    size = new Vector2(290, 330);
                    fSize = 18;
                    lineHeight = 0.9f;

                    pos = new Vector2(186, -14);
                    size2 = new Vector2(290, 390);
                    fSize2 = 19;
                    adFSize = 16;
                    break;
            }

            RectTransform rt = content1Text.rectTransform;
            rt.sizeDelta = size;
            content1Text.fontSize = fSize;
            content1Text.lineSpacing = lineHeight;

            content2Text.fontSize = fSize;
            content2Text.lineSpacing = lineHeight;
            rt = content2Text.rectTransform;
            rt.anchoredPosition = pos;
            rt.sizeDelta = size2;
            summaryText.fontSize = fSize2;

            // Best-fit range: each page may shrink at most one point below its language's font
            // size.
            content1Text.resizeTextMinSize = content1Text.fontSize - 1;
            content1Text.resizeTextMaxSize = content1Text.fontSize;
            content2Text.resizeTextMinSize = content2Text.fontSize - 1;
            content2Text.resizeTextMaxSize = content2Text.fontSize;
            videoButton.GetComponentInChildren<Text>().fontSize = adFSize;
        }

        private void VideoButtonClicked()
        {
            // Music is paused for the ad and resumed at the start of VideoButtonClickedCB.
            AudioManager.PauseMusic(true);
            KPlatformNew.VideoAD(VideoButtonClickedCB);
        }

        /// <summary>
        /// KSucceeded is a completed view, which counts toward the daily cap and unlocks one more
        /// fragment. KUnityADMax maxes out today's count so the button turns off. KReadyState
        /// changes nothing. Every code is still reported to analytics.
        /// </summary>
        private void VideoButtonClickedCB(int code, object obj)
        {
            AudioManager.PauseMusic(false);
            switch (code)
            {
                case ErrorCode.KSucceeded:
                    // A view on the same day adds to the count; the first view on a new day
                    // restarts the count at 1 and moves the stored date to today.
                    if (DateTime.Now.Day == _lastVideoDate.Day)
                    {
                        _lastVideoTime++;
                    }
                    else
                    {
                        _lastVideoTime = 1;
                        _lastVideoDate = DateTime.Now;
                    }
                    PlayerPrefs.SetInt("PieceVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("PieceVideoTrick", DateTime.Now.Ticks.ToString());

                    // Unlocks one locked piece. If it belongs to the open theme, the book reloads
                    // in place and jumps to it; otherwise the book switches to that theme's
                    // bookmark.
                    GDEPieceData pieceData = PiecesManager.GetLocked();
                    PiecesManager.UnlockPiece(pieceData.Key, true);

                    if (pieceData.TitleKey == (int)_theme)
                    {
                        DataRefresh();
                        PointRefresh();
                        AudioManager.PlayPageTurn();
                        BookRefresh();
                    }
                    else
                    {
                        ButtonClickCallback((GameManager.ThemeEnum)pieceData.TitleKey);
                    }
                    // Rechecks the cap, which may now disable the button.
                    VideoButtonRefresh();
                    break;
                case ErrorCode.KUnityADMax:
                    _lastVideoTime = maxVideoTime;
                    _lastVideoDate = DateTime.Now;
                    PlayerPrefs.SetInt("PieceVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("PieceVideoTrick", _lastVideoDate.Ticks.ToString());
                    VideoButtonRefresh();
                    break;
                case ErrorCode.KReadyState:
                    break;
            }
            AnalyticsManager.WatchAD("Book", code == ErrorCode.KSucceeded);
        }

        private void VideoButtonRefresh()
        {
            // Disabled when today's cap is reached or every piece is already unlocked; both
            // branches clear listeners first so VideoButtonClicked is never attached twice.
            if (DateTime.Now.Day == _lastVideoDate.Day && _lastVideoTime >= maxVideoTime ||
                PiecesManager.AllPieceUnlocked)
            {
                videoButton.GetComponentInChildren<Text>().text = ScriptLocalizationHelper.Zen.NoAD;
                videoButton.onClick.RemoveAllListeners();
            }
            else
            {
                videoButton.GetComponentInChildren<Text>().text = ScriptLocalizationHelper.Book.AD;
                videoButton.onClick.RemoveAllListeners();
                videoButton.onClick.AddListener(VideoButtonClicked);
            }
        }

        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
            // The order here must match the order of bookmarkCGList set in the inspector.
            _bookmarkDic.Add(GameManager.ThemeEnum.Void, bookmarkCGList[0]);
            _bookmarkDic.Add(GameManager.ThemeEnum.Tunnel, bookmarkCGList[1]);
            _bookmarkDic.Add(GameManager.ThemeEnum.DeepSea, bookmarkCGList[2]);
            _bookmarkDic.Add(GameManager.ThemeEnum.EX, bookmarkCGList[3]);
            CreatePointList();
            readModeCG.GetComponentInChildren<Button>().onClick.AddListener(ReadShieldClicked);
        }
    }
}
