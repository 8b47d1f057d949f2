using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    /// <summary>
    /// In-round screen. In a touch-guide round it opens the guide and turns the two-finger touch
    /// into GuideInput, which the plane reads then instead of InputManager; while the game is
    /// paused it shows the pause panel whose buttons resume or end the round (a Zen round has no
    /// other end).
    /// </summary>
    public class GameWidget : MonoBehaviour
    {
        #region variable
        public CanvasGroup pausePanel;
        public Button resumeBtn;
        public Button pauseBtn;
        public Button endBtn;

        private CanvasGroup _cg;
        /// <summary>
        /// Set while the guide's own pause runs, so that pause shows no pause panel.
        /// </summary>
        private bool _guideFlag;

        public static GameWidget Instance;
        public static Vector2 GuideInput;
        #endregion variable

        #region public
        public void Close()
        {
            _cg.DOFade(0, .5f).SetUpdate(true);
            _cg.blocksRaycasts = false;
            PausePanelShow(false);
            GuideInput = Vector2.zero;
            _guideFlag = false;
        }

        public void Open()
        {
            _cg.DOFade(1, .5f).SetUpdate(true);
            _cg.blocksRaycasts = true;
            GuideInput = Vector2.zero;
            if (GameManager.ShowTouchGuide)
            {
                _guideFlag = true;
                GuideWidget.Instance.Open();
            }
        }
        #endregion public

        #region private
        private void PausePanelShow(bool show)
        {
            // Unscaled, since the game is paused while the panel fades in.
            pausePanel.DOFade(show ? 1 : 0, .3f).SetUpdate(true);
            pausePanel.blocksRaycasts = show;
        }
        #endregion private

        #region callback
        private void DragTwoCB(WDragData data)
        {
            if (!GameManager.ShowTouchGuide || data == null)
                return;
            if (data.inputEnd)
            {
                GuideInput = Vector2.zero;
            }
            else if (data.inputDataDic != null && data.inputDataDic[0] != null && data.inputDataDic[1] != null)
            {
                GuideInput = InputManager.TouchInputCal(data.inputDataDic[0].pos, data.inputDataDic[1].pos);
            }
        }

        private void GamePauseHandler(bool pause)
        {
            // The guide pauses the game behind its own panel and unpauses when it closes.
            if (_guideFlag)
            {
                if (!pause) _guideFlag = false;
                return;
            }
            PausePanelShow(pause);
        }

        private void ResumeClicked()
        {
            GameManager.Pause = false;
            AudioManager.PlayButtonTurn(true);
        }

        private void PauseClicked()
        {
            GameManager.Pause = true;
            AudioManager.PlayButtonTurn(true);
        }

        private void EndClicked()
        {
            GameManager.Pause = false;
            GameManager.End("Exit");
        }
        #endregion callback

        #region MonoBehaviour
        private void Awake()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
            GameManager.GamePause += GamePauseHandler;
        }

        private void Start()
        {
            resumeBtn.onClick.AddListener(ResumeClicked);
            pauseBtn.onClick.AddListener(PauseClicked);
            endBtn.onClick.AddListener(EndClicked);
            WDragRecognizer<WDragData>.Register(DragTwoCB, 2, false);
        }
        #endregion MonoBehaviour
    }
}
