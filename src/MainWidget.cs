/*
 * Runs the main menu. Start wires every button and caches components. Open and Close fade the
 * panel in and out. Each navigation handler sets UIManager.CurrWidget, opens the target widget and
 * closes this panel. PostcardBtnRefresh keeps the piece counter, the book particles and the 3D
 * book model in step with PiecesManager, and ThemeChangeHandler reruns it on each RenderManager
 * theme change. The guide prompt and the zen button flash are one-time hints; their completion is
 * stored in PlayerPrefs under MainGuideFlag and ZenBtnFlashData.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace Weltavex
{
    /// <summary>
    /// Main menu panel. Fades with its CanvasGroup, and every navigation button here only acts
    /// while GameManager.CurrStatus is Idle, so menus can't open mid-game.
    /// </summary>
    public class MainWidget : MonoBehaviour
    {
        #region variable
        public GameObject bookIconBg;
        public ParticleSystem bookParticle;
        public Button settingsBtn;
        public Text pieceCountText;
        public Button startBtn;
        public GameObject zenIconBg;
        public Transform bookModel;
        public Camera uiCamera;
        public GameObject googleIconBg;
        public GameObject guideBtn;
        public RectTransform zenBtnForShow;
        public Button MusicBtn;
        public RectTransform lAnchor;
        public RectTransform rAnchor;

        private Image _bookIconImage;
        private CanvasGroup _cg;
        private Animator _startBtnAnim;
        /// <summary>
        /// True while the guide prompt is showing. ThemeChangeHandler clears it and saves
        /// MainGuideFlag, so the prompt does not come back.
        /// </summary>
        private bool _guideFlag;
        /// <summary>
        /// Set by the first zen flash and never reset, so any later flash in the same session takes
        /// the final, hiding branch.
        /// </summary>
        private bool _zenBtnFlashFlag;
        /// <summary>
        /// Loaded from the ZenBtnFlashData pref in Start; once true, ZenBtnRefresh no longer starts
        /// the flash.
        /// </summary>
        private bool _zenBtnFlashData;
        private Animator _guideAnimator;

        public float iconBgAlpha = .25f;

        /// <summary>
        /// Set in Awake. Other widgets call MainWidget.Instance.Open when they close, as
        /// MusicWidget.Close does.
        /// </summary>
        public static MainWidget Instance;
        /// <summary>
        /// Static switch read by ZenBtnRefresh; the flash is offered only while it is true.
        /// </summary>
        public static bool UnlockShowFlag;
        public GameObject immersionIconBg;
        public Button exceptionBtn;
        public Button skinButton;
        #endregion variable

        #region private


        private void MusicBtnClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.music;
                MusicWidget.Instance.Open();
                // Both panels start a 0.5 second fade in the same frame, so the menu cross-fades
                // into the target.
                Close();
            }
        }
        #endregion private

        #region public
        public void Close()
        {

            _cg.DOFade(0, .5f);
            // blocksRaycasts drops at once while the fade still takes 0.5 seconds, so the fading
            // panel takes no more clicks.
            _cg.blocksRaycasts = false;

            bookParticle.Stop();
            // Clear removes particles already emitted; Stop alone would let them live out their
            // lifetime on the hidden panel.
            bookParticle.Clear();
        }

        public void Open()
        {
            _cg.DOFade(1, .5f);
            _cg.blocksRaycasts = true;

            // Resets the start button animator, which StartClicked leaves on its Click state.
            _startBtnAnim.Play("Idle");

            // Both refreshes use fields cached in Start, so calling Open before Start finds them
            // null.
            PostcardBtnRefresh();
            ZenBtnRefresh();

            // Guide
            _guideFlag = PiecesManager.LastUnlockedTheme > 0 && PlayerPrefs.GetInt("MainGuideFlag", 0) == 0;
            // The guide appears only when LastUnlockedTheme is above 0 and MainGuideFlag has never
            // been saved as 1.
            if (_guideFlag)
            {
                guideBtn.SetActive(true);
                _guideAnimator.Play("Guide");
            }

            // The immersion entry follows the same rule as the book icon in PostcardBtnRefresh:
            // shown only once PiecesManager.HavePiece is true.
            immersionIconBg.SetActive(PiecesManager.HavePiece());
        }



        public void PostcardBtnRefresh()
        {
            bookIconBg.SetActive(PiecesManager.HavePiece());
            // The scale follows UIManager.ObjectOnUIScale; with a scale of 1.25 the particles get
            // 0.8 × 1.25 = 1.
            bookParticle.transform.localScale = Vector3.one * .8f * UIManager.ObjectOnUIScale;
            // The book particles play while HaveUnreadPiece returns a non-empty result and stop
            // otherwise.
            if (KUtils.IsNullOrEmpty(PiecesManager.HaveUnreadPiece()) == false)
            {
                bookParticle.Play();
            }
            else
            {
                bookParticle.Stop();
            }



            // Rich-text label. With 12 of 60 pieces unlocked it reads "<size=40>12</size>/60", so
            // the unlocked count is drawn larger.
            pieceCountText.text = "<size=40>" + PiecesManager.UnlockedPieceCount + "</size>/" + PiecesManager.PieceCount;

            // Book
            var bookScreenPos = Camera.main.WorldToScreenPoint(_bookIconImage.transform.position);
            // Camera.main projects the icon's world position to the screen, then maps it back onto
            // the icon's rectangle plane. The result is the world point where the 3D book model
            // sits over the icon.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_bookIconImage.rectTransform, bookScreenPos, Camera.main, out Vector3 bookPos);
            bookModel.position = bookPos;
            // Uses the same 0.8 × ObjectOnUIScale factor as the particles, so model and particles
            // stay matched.
            bookModel.localScale = Vector3.one * .8f * UIManager.ObjectOnUIScale;
        }

        public void ZenBtnRefresh()
        {
            // The zen icon is always shown; only the flash overlay depends on the flags.
            zenIconBg.SetActive(true);
            if (UnlockShowFlag && _zenBtnFlashData == false)
            {
                zenBtnForShow.gameObject.SetActive(true);
                // After a timer delay of 1, ZenBtnFlash starts the first of two pulses.
                WTimerManager.AddTimer(1, ZenBtnFlash);
            }
        }

        #endregion public

        #region callback

        private void ExceptionClicked()
        {
            // Logs the click through AnalyticsManager, then opens the store page in the external
            // browser. There is no game-status check.
            AnalyticsManager.ClickException();
            Application.OpenURL("https://store.example/developer/studio/id000000000");
        }



        private void GoogleBtnClicked()
        {
            // No game-status check here. When signed in, it shows achievements; otherwise it
            // starts the KPlatformNew login with a null callback.
            if (KPlatformNew.LoginFlag)
            {
                KPlatformNew.ShowAchievements();
            }

            else
            {
                KPlatformNew.Login(null);
            }
        }

        private void ImmersionBtnClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.immersion;
                ImmersionWidget.Instance.Open();
                Close();
            }
        }

        private void PostcardBtnClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.postcard;
                BookWidget.Instance.Open();
                Close();
            }
        }

        private void QuestionnaireClicked()
        {
            // Opens the survey page in the external browser; like the store link, it does not
            // check game status.
            Application.OpenURL("https://survey.example/jq/00000000.aspx");
        }

        private void SettingsClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.setting;
                SettingWidget.Instance.Open();
                Close();
            }
        }

        private void SkinClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.skin;
                // The skin screen opens through the static SkinManager.Open rather than a widget
                // singleton.
                SkinManager.Open();
                Close();
            }
        }

        private void StartClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                // The Click animation stays until Open plays Idle again.
                _startBtnAnim.Play("Click");
                GameManager.Game(GameManager.GameTypeEnum.Normal);

                AudioManager.PlayStart();
            }
        }

        /// <summary>
        /// Every theme change refreshes the book counter and model. The first one while the guide
        /// is showing also dismisses it for good.
        /// </summary>
        private void ThemeChangeHandler(GameManager.ThemeEnum theme)
        {
            PostcardBtnRefresh();

            if (_guideFlag)
            {
                guideBtn.SetActive(false);
                _guideFlag = false;
                PlayerPrefs.SetInt("MainGuideFlag", 1);
            }
        }

        private void ZenBtnFlash(WSimpleBundle sb)
        {
            // Alpha and scale are reset first, so each pulse starts from a fully opaque, unscaled
            // overlay.
            var image = zenBtnForShow.GetComponent<Image>();
            var c = image.color;
            image.color = new Color(c.r, c.g, c.b, 1);
            zenBtnForShow.localScale = Vector3.one;

            // Over a duration of 2, the overlay grows to 1.7 times its size while fading to
            // transparent.
            zenBtnForShow.DOScale(1.7f, 2);
            var tween = image.DOFade(0, 2);
            // On the first call, the end of the fade schedules a second pulse after a timer delay
            // of 1. On the second call, the end of the fade hides the overlay and saves
            // ZenBtnFlashData as 1, so ZenBtnRefresh skips the flash from then on.
            if (_zenBtnFlashFlag == false)
            {
                _zenBtnFlashFlag = true;
                tween.OnComplete(
                    () =>
                    {
                        WTimerManager.AddTimer(1, ZenBtnFlash);
                    });
            }
            else
            {
                tween.OnComplete(
                () =>
                {
                    zenBtnForShow.gameObject.SetActive(false);
                    _zenBtnFlashData = true;
                    PlayerPrefs.SetInt("ZenBtnFlashData", 1);
                });
            }
        }

        private void ZenClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.zen;
                ZenWidget.Instance.Open();
                Close();
            }
        }
        #endregion callback

        #region MonoBehaviour

        private void Awake()
        {
            // Set in Awake, so the singleton exists before the Start methods of components active
            // at load run.
            Instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            // Open, Close and PostcardBtnRefresh use the components cached here.
            _startBtnAnim = startBtn.GetComponentInChildren<Animator>();
            _cg = GetComponent<CanvasGroup>();

            RenderManager.ThemeChange += ThemeChangeHandler;

            bookIconBg.GetComponentInChildren<Button>().onClick.AddListener(PostcardBtnClicked);
            settingsBtn.onClick.AddListener(SettingsClicked);

            startBtn.onClick.AddListener(StartClicked);

            // The first child of bookIconBg must hold the Image that PostcardBtnRefresh uses to
            // place the 3D book model.
            _bookIconImage = bookIconBg.transform.GetChild(0).GetComponent<Image>();

            // Zen
            zenIconBg.GetComponentInChildren<Button>().onClick.AddListener(ZenClicked);

            // Immersion
            immersionIconBg.GetComponentInChildren<Button>().onClick.AddListener(ImmersionBtnClicked);

            // Google
            googleIconBg.GetComponentInChildren<Button>().onClick.AddListener(GoogleBtnClicked);

            // Music
            MusicBtn.onClick.AddListener(MusicBtnClicked);
            // Guide Prefab
            _guideAnimator = guideBtn.GetComponent<Animator>();
            // Restores whether the zen flash already finished in an earlier run of the game.
            _zenBtnFlashData = PlayerPrefs.GetInt("ZenBtnFlashData", 0) == 1;

            skinButton.onClick.AddListener(SkinClicked);
            exceptionBtn.onClick.AddListener(ExceptionClicked);

            googleIconBg.SetActive(true);
            // Fixed anchored positions override the scene layout for these four buttons. The
            // settings and music buttons are moved through their parent RectTransforms.
            zenIconBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-297, 201);
            immersionIconBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-403, 201);
            settingsBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-132, 197);
            MusicBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-206, 197);


        }

        #endregion MonoBehaviour
    }
}
