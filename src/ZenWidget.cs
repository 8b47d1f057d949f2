/*
 * Zen mode panel. When Zen is locked it offers a purchase and a rewarded video capped per day;
 * when unlocked it shows a start button that launches a Zen game. Open picks the locked or
 * unlocked layout from GameManager.ZenUnlockFlag. Each purchase route ends in BuyButtonClickedCB,
 * which unlocks Zen and replays the unlock presentation after the masks fade. A video only starts
 * a single Zen game and tracks its daily count in PlayerPrefs. A collision toggle and a first-open
 * hint are kept in PlayerPrefs as well.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TimerManager = Weltavex.WTimerManager;
using Timer = Weltavex.WTimerManager.Timer;
using DG.Tweening;
using System;
using VacuumShaders.CurvedWorld;
using Weltavex;

namespace Weltavex
{
    public class ZenWidget : MonoBehaviour
    {
        #region 物品购买

        /// <summary>
        /// Product id passed to every purchase route and to the business analytics event.
        /// </summary>
        public const string Purchase_ID = "com.weltavex.fly.zen6";

        #endregion
        #region Static

        /// <summary>
        /// Loaded from PlayerPrefs in Start, flipped by the collision button, and exposed read-only
        /// through ZenCollisionFlag.
        /// </summary>
        private static bool _ZenCollisionFlag;

        public static bool ZenCollisionFlag
        {
            get
            {
                return _ZenCollisionFlag;
            }
        }

        #endregion
        #region Public Property

        public RectTransform buyMask;
        public RectTransform videoMask;
        public RectTransform WXMask;
        public RectTransform ZFBMask;
        public Transform pointParent;
        public Button hintButton;
        public RectTransform hintBg;
        public Button startBtn;
        public Text buyHintText;
        public Text discountText;
        public Button collisionButton;

        public static ZenWidget Instance;
        public static string Price;
        public static string Currency;

        #endregion
        #region Private Property

        private CanvasGroup _cg;

        /// <summary>
        /// _lastVideoDate is rebuilt from the ticks stored under "ZenVideoTrick"; _lastVideoTime
        /// counts the videos watched on that day.
        /// </summary>
        private DateTime _lastVideoDate;
        private int _lastVideoTime;

        private Text _buyText;
        private Text _videoText;
        private Button _videoButton;
        private Button _buyButton;
        private Button _WXButton;
        private Button _ZFBButton;

        private CanvasGroup _buyCG;
        private CanvasGroup _videoCG;
        private CanvasGroup _WXCG;
        private CanvasGroup _ZFBCG;

        private bool _hintShowFlag;
        private Image _hintIcon;
        private Timer _hintTimer;

        private Animator _startBtnAnim;

        #endregion
        #region Public Field

        /// <summary>
        /// Daily video cap. Once the count reaches it, the video button shows the NoAD text and
        /// gets no listener.
        /// </summary>
        public int maxVideoTime = 3;

        #endregion

        #region Public Method

        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            _cg.blocksRaycasts = false;
            AudioManager.PlayWidget();
            // Every mask is faded and stops taking raycasts, whichever layout was shown.
            CloseMask(WXMask, _WXCG);
            CloseMask(ZFBMask, _ZFBCG);
            CloseMask(buyMask, _buyCG);
            CloseMask(videoMask, _videoCG);

            // Hiding the hint also cancels its pending auto-hide timer.
            HintHide();
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;
            AudioManager.PlayWidget();


            // Kills any running spin before resetting the angle. The incremental loop makes each
            // 30 s half-turn continue from where the last one ended, so the point keeps rotating
            // while the panel is open.
            pointParent.DOKill();
            pointParent.localEulerAngles = Vector3.zero;
            pointParent.DOLocalRotate(new Vector3(0, 0, -180), 30, RotateMode.Fast).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Incremental);

            //更新介绍文本内容
            switch (LocalizationManager.CurrentLanguageCode)
            {
                // en-US and the two Chinese codes get the larger intro text; every other language
                // gets size 18 with tighter line spacing.
                case "en-US":
                case "zh-CN":
                case "zh-TW":
                    hintBg.GetComponentInChildren<Text>().fontSize = 24;
                    hintBg.GetComponentInChildren<Text>().lineSpacing = 1.5f;
                    break;
                default:
                    hintBg.GetComponentInChildren<Text>().fontSize = 18;
                    hintBg.GetComponentInChildren<Text>().lineSpacing = 1.0f;
                    break;
            }
            if (GameManager.ZenUnlockFlag) UnlockInit();
            else LockInit();

            //小贴士
            if (PlayerPrefs.GetInt("ZenHint", 0) == 0)
            {
                HintShow();
                PlayerPrefs.SetInt("ZenHint", 1);
            }

            KPlatformNew.CheckVideoAD();

            // Texts are refreshed on every Open, so a language change takes effect the next time
            // the panel opens.
            RefreshHintText();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 应用内购买
        /// </summary>
        private void BuyButtonClicked()
        {
            // All purchase routes share BuyButtonClickedCB.
            KPlatformNew.Purchase(Purchase_ID, BuyButtonClickedCB);
        }

        private void IQIYIPurchaseVIPCB(int code, object obj)
        {
            // Closes the busy indicator for every result code.
            IndicatorWidget.Instance.Close();
            if (code == ErrorCode.KSucceeded)
            {
                // In the editor, success counts without parsing the returned data. The buy mask
                // then closes, and BuyFadeCB runs after the 0.5 s fade.
                if (Application.isEditor || KPlatformNew.IQIYIVIPDataParse(obj))
                {
                    _cg.blocksRaycasts = false;
                    KPlatformNew.IQIYIVIPFlag = true;
                    CloseMask(buyMask, _buyCG);
                    TimerManager.AddTimer(0.5f, BuyFadeCB);
                }
                else if (obj != null)
                {
                    // When the data can't be parsed but some was returned, the purchased flag is
                    // cleared and the VIP purchase is retried with this same callback.
                    KPlatformNew.IQIYIPurchasedFlag = false;
                    KPlatformNew.PurchaseVIP(IQIYIPurchaseVIPCB);
                }
            }
            else if (code != ErrorCode.KCanceled)
            {
                // Cancels stay silent; any other failure shows a toast ending in the code.
                KPlatformNew.Toast(ScriptLocalizationHelper.BuyFailHint + code);
            }
        }

        private void BuyButtonClickedCB(int code, object obj)
        {
            if (code == ErrorCode.KSucceeded)
            {
                // Persists the unlock, then blocks input for the 0.5 s mask fade-out until
                // BuyFadeCB restores it and shows the start button.
                GameManager.ZenUnlockFlag = true;
                _cg.blocksRaycasts = false;
                CloseMask(buyMask,_buyCG);
                CloseMask(videoMask,_videoCG);
                TimerManager.AddTimer(0.5f, BuyFadeCB);
                AnalyticsManager.BusinessEvent(Currency, Purchase_ID);
            }
            else if (code != ErrorCode.KCanceled)
            {
                KPlatformNew.Toast(ScriptLocalizationHelper.BuyFailHint + code);
            }
            // The purchase result is reported for every code, cancels included.
            AnalyticsManager.Purchase(code);
        }

        private void BuyFadeCB(WSimpleBundle bundle)
        {
            //做解锁表现
            _cg.blocksRaycasts = true;
            UnlockInit();
        }

        private void CloseMask(RectTransform mask,CanvasGroup cg)
        {
            // Killing first keeps a running OpenMask fade-in from fighting this fade-out. The mask
            // object is deactivated only after the 0.5 s fade, but raycasts stop at once.
            cg.DOKill();
            cg.DOFade(0, 0.5f).OnComplete(() =>
            {
                mask.gameObject.SetActive(false);
            });
            cg.blocksRaycasts = false;
        }

        private void CollisionButtonClicked()
        {
            _ZenCollisionFlag = !_ZenCollisionFlag;
            CollisionButtonRefresh();
            // Saved as 1 or 0, which is how Start reads it back.
            PlayerPrefs.SetInt("ZenCollisionFlag", _ZenCollisionFlag ? 1 : 0);
        }

        private void CollisionButtonRefresh()
        {
            // The button shows at full opacity when collisions are on and at half opacity when
            // they are off.
            collisionButton.GetComponent<Image>().DOFade(_ZenCollisionFlag ? 1f : 0.5f, 0.1f);
        }

        private void HintButtonClicked()
        {
            if (_hintShowFlag) HintHide();
            else HintShow();
        }

        private void HintChange(float y, float alpha)
        {
            hintBg.DOKill();
            // Slides the hint panel to y over 1 s and changes the icon's alpha over 0.2 s. Earlier
            // tweens are killed first, so toggling quickly retargets smoothly.
            hintBg.DOAnchorPosY(y, 1).SetEase(Ease.InOutCubic);
            _hintIcon.DOKill();
            Color c = Color.white;
            c.a = alpha;
            _hintIcon.DOColor(c, 0.2f);
        }

        private void HintHide()
        {
            // Hidden position is y 76 with a dimmer icon, against y -97 with alpha 0.9 when shown.
            HintChange(76f, 0.7f);
            _hintShowFlag = false;
            if (_hintTimer != null) TimerManager.RemoveTimer(ref _hintTimer);
        }

        private void HintHideDelay(WSimpleBundle bundle)
        {
            HintHide();
        }

        private void HintShow()
        {
            HintChange(-97f, 0.9f);
            _hintShowFlag = true;

            // A shown hint hides itself after 4 s unless it is hidden earlier, which removes this
            // timer.
            _hintTimer = TimerManager.AddTimer(4f, HintHideDelay);
        }

        private void LockInit()
        {
            OpenMask(buyMask,_buyCG);
            OpenMask(videoMask,_videoCG);

            string videoTrick = PlayerPrefs.GetString("ZenVideoTrick", "0");
            _lastVideoDate = new DateTime(KUtils.ToLong(videoTrick));
            // The count resets whenever the stored day-of-month differs from today's; otherwise
            // the saved count is read back.
            if (_lastVideoDate.Day != DateTime.Now.Day)
            {
                PlayerPrefs.SetInt("ZenVideoTime", 0);
                _lastVideoTime = 0;
            }
            else
            {
                _lastVideoTime = PlayerPrefs.GetInt("ZenVideoTime", 0);
            }
            // Languages other than en-US and the two Chinese codes get font size 16; those three
            // get 23, 25 and 23.
            if (LocalizationManager.CurrentLanguageCode != "en-US" &&
                LocalizationManager.CurrentLanguageCode != "zh-CN" &&
                LocalizationManager.CurrentLanguageCode != "zh-TW")
            {
                _buyText.fontSize = 16;
                _videoText.fontSize = 16;
                buyHintText.fontSize = 16;
            }
            else
            {
                _buyText.fontSize = 23;
                _videoText.fontSize = 25;
                buyHintText.fontSize = 23;
            }

            PriceTextInit();
            VideoButtonRefresh();
        }

        private void OpenMask(RectTransform mask, CanvasGroup cg)
        {
            mask.DOKill();
            mask.gameObject.SetActive(true);
            // The mask grows in width from 0 to 320 at a fixed height of 200 while it fades in
            // over 0.6 s. It accepts raycasts straight away.
            mask.sizeDelta = new Vector2(0, 200);
            mask.DOSizeDelta(new Vector2(320, 200), 0.6f).SetEase(Ease.InQuad);

            cg.DOKill();
            cg.alpha = 0;
            cg.blocksRaycasts = true;
            cg.DOFade(1, 0.6f).SetEase(Ease.InQuad);
        }

        private void PriceTextInit()
        {
            // The discount line shows only when the store price string contains "1.00"; otherwise
            // it is cleared.
            if (Price != null && Price.Contains("1.00"))
            {
                discountText.text = "原价￥6.00，限时折扣";
            }
            else
            {
                discountText.text = string.Empty;
            }
            // A null Price, for example when no store price has been received, falls back to a
            // fixed price string.
            _buyText.text = (Price == null ? "6.00 元 " : Price) + "  " + ScriptLocalizationHelper.Zen.Buy;
        }

        private void RefreshHintText()
        {
            hintBg.GetComponentInChildren<Text>().text = ScriptLocalizationHelper.Zen.ZenHint;
            buyHintText.text = ScriptLocalizationHelper.Zen.BuyHint;
        }

        private void StartBtnClicked()
        {
            //进入Zen模式
            _startBtnAnim.Play("Click");

            Close();
            GameManager.Game(GameManager.GameTypeEnum.Zen);
        }

        private void UnlockInit()
        {
            startBtn.gameObject.SetActive(true);
            CanvasGroup cg = startBtn.GetComponent<CanvasGroup>();
            // Starts the button at alpha 0 and fades it in over 1 s.
            cg.alpha = 0;
            cg.DOFade(1, 1);

            _startBtnAnim.Play("Idle");
        }

        private void VideoButtonRefresh()
        {
            // Clearing the listeners first keeps repeated refreshes from stacking
            // VideoButtonClicked calls.
            _videoButton.onClick.RemoveAllListeners();
            // Example with maxVideoTime 3: after three successful videos on the same day, the
            // button shows NoAD and does nothing until the day changes.
            if (DateTime.Now.Day == _lastVideoDate.Day && _lastVideoTime >= maxVideoTime)
            {
                _videoText.text = ScriptLocalizationHelper.Zen.NoAD;
            }
            else
            {
                _videoButton.onClick.AddListener(VideoButtonClicked);
                _videoText.text = ScriptLocalizationHelper.Zen.AD;
            }
        }

        private void VideoButtonClicked()
        {
            // Music stays paused during the ad; the callback resumes it for any result.
            AudioManager.PauseMusic(true);
            KPlatformNew.VideoAD(VideoButtonClickedCB);
        }

        private void VideoButtonClickedCB(int code, object obj)
        {
            AudioManager.PauseMusic(false);
            switch (code)
            {
                case ErrorCode.KSucceeded:
                    // A video on a new day starts the count at 1 instead of adding to the previous
                    // day's total.
                    if (DateTime.Now.Day == _lastVideoDate.Day)
                    {
                        _lastVideoTime++;
                    }
                    else
                    {
                        _lastVideoTime = 1;
                    }
                    PlayerPrefs.SetInt("ZenVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("ZenVideoTrick", DateTime.Now.Ticks.ToString());

                    // A video grants one Zen game only; it does not set the unlock flag.
                    Close();
                    GameManager.Game(GameManager.GameTypeEnum.Zen);
                    break;
                case ErrorCode.KUnityADMax://用于unity广告接口的回调，unityAD最大次数
                    // When the ad service reports its own limit, the count is forced to the cap
                    // for today, so the refresh turns the button off.
                    _lastVideoTime = maxVideoTime;
                    _lastVideoDate = DateTime.Now;
                    PlayerPrefs.SetInt("ZenVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("ZenVideoTrick", _lastVideoDate.Ticks.ToString());
                    VideoButtonRefresh();
                    break;
                case ErrorCode.KReadyState:
                    break;
            }
            // The watch is reported for every code, with success only for KSucceeded.
            AnalyticsManager.WatchAD("Zen", code == ErrorCode.KSucceeded);
        }

        private void ZFBButtonClicked()
        {
            // Shows the busy indicator before handing off to the platform purchase, which reports
            // back through BuyButtonClickedCB.
            IndicatorWidget.Instance.Open();
            KPlatformNew.PurchaseZFB(Purchase_ID, BuyButtonClickedCB);
        }

        private void WXButtonClicked()
        {
            IndicatorWidget.Instance.Open();
            KPlatformNew.PurchaseWX(Purchase_ID, BuyButtonClickedCB);
        }

        #endregion

        #region Unity Lifecycle

        private void Start()
        {
            // Instance, the cached components and the button listeners are all set here, so Open
            // and Close can't run before Start. The video button's listener is added later by
            // VideoButtonRefresh, depending on the daily count.
            Instance = this;

            _cg = GetComponent<CanvasGroup>();
            _buyButton = buyMask.GetComponentInChildren<Button>();
            _videoButton = videoMask.GetComponentInChildren<Button>();
            _WXButton = WXMask.GetComponentInChildren<Button>();
            _ZFBButton = ZFBMask.GetComponentInChildren<Button>();
            _buyButton.onClick.AddListener(BuyButtonClicked);
            _WXButton.onClick.AddListener(WXButtonClicked);
            _ZFBButton.onClick.AddListener(ZFBButtonClicked);
            hintButton.onClick.AddListener(HintButtonClicked);
            _buyText = _buyButton.GetComponentInChildren<Text>();
            _videoText = _videoButton.GetComponentInChildren<Text>();
            _buyCG = buyMask.GetComponent<CanvasGroup>();
            _videoCG = videoMask.GetComponent<CanvasGroup>();
            _WXCG = WXMask.GetComponent<CanvasGroup>();
            _ZFBCG = ZFBMask.GetComponent<CanvasGroup>();
            _hintIcon = hintButton.GetComponent<Image>();
            _startBtnAnim = startBtn.GetComponentInChildren<Animator>();
            startBtn.onClick.AddListener(StartBtnClicked);
            collisionButton.onClick.AddListener(CollisionButtonClicked);
            _ZenCollisionFlag = PlayerPrefs.GetInt("ZenCollisionFlag", 0) == 1;
            CollisionButtonRefresh();
        }

        #endregion
    }
}
