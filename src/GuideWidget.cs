/*
 * Modal hint panel that pauses a running game, plays a sequence of localized hints chosen by the
 * current input type, and unpauses the game when it closes. Open fades the panel in and then calls
 * RefreshText. RefreshText shows the current hint and sets a timer for HideText, which fades the
 * hint out and calls RefreshText for the next one; when the keys run out, Close runs. The panel's
 * tweens use SetUpdate(true), so they still play while the game is paused.
 */
using Weltavex;
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TimerManager = Weltavex.WTimerManager;
using Timer = Weltavex.WTimerManager.Timer;

namespace Weltavex
{
    public class GuideWidget : MonoBehaviour
    {
        [Serializable]
        public class GuideData
        {
            public string[] guideStrKey;
            /// <summary>
            /// Cumulative times: entry i is when hint i ends, counted from the first hint. The
            /// array needs at least as many entries as guideStrKey.
            /// </summary>
            public float[] guideStrDuration;
        }

        #region Public Property

        public GuideData touchGuideData;
        public GuideData gyroGuideData;
        public Text hintText;

        /// <summary>
        /// Assigned in Start, so the panel can't be reached through Instance before it has started.
        /// </summary>
        public static GuideWidget Instance;

        #endregion
        #region Private Property

        private CanvasGroup _cg;
        private GuideData _currData;
        private int _currIndex;
        private Timer _timer;

        #endregion
        #region Private Method

        private void Close()
        {
            _cg.DOFade(0, 0.5f).SetUpdate(true);
            _cg.blocksRaycasts = false;
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming && GameManager.Pause) GameManager.Pause = false;
            // Removing the timer and killing the hint tweens stops the HideText and RefreshText
            // chain when the panel closes mid-sequence.
            TimerManager.RemoveTimer(ref _timer);
            hintText.DOKill();
        }

        public void Open()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming && !GameManager.Pause) GameManager.Pause = true;
            _cg.DOFade(1, 0.5f).SetUpdate(true).OnComplete(OpenComplete);
            _cg.blocksRaycasts = true;
            // Input types other than Gyro and Touch keep whichever hint data was used last.
            switch (InputManager.InputType)
            {
                case InputManager.inputTypeEnum.Gyro:
                    _currData = gyroGuideData;
                    break;
                case InputManager.inputTypeEnum.Touch:
                    _currData = touchGuideData;
                    break;
            }
            // Restarts from the first hint each time the panel opens.
            _currIndex = 0;
        }

        private void HideText(WSimpleBundle bundle)
        {
            hintText.DOFade(0, 0.3f).SetUpdate(true).OnComplete(RefreshText);
        }

        private void OpenComplete()
        {
            RefreshText();
        }

        private void PlayComplete()
        {
            Close();
        }

        private void RefreshText()
        {
            // After the last key the panel closes, which unpauses the game.
            if (_currData.guideStrKey != null && _currData.guideStrKey.Length > 0 && _currData.guideStrKey.Length > _currIndex)
            {
                hintText.text =ScriptLocalizationHelper.Get(_currData.guideStrKey[_currIndex]);
                hintText.DOFade(1, 0.3f).SetUpdate(true);
                float f = _currData.guideStrDuration[_currIndex];
                // Turns the cumulative time into this hint's own span: durations {3, 7, 10} give 3
                // s, 4 s and 3 s.
                if (_currIndex > 0) f -= _currData.guideStrDuration[_currIndex - 1];
                // HideText fades the hint out and then calls RefreshText again, which chains
                // through all the hints. Unscaled, since the open panel pauses the game.
                _timer = TimerManager.AddTimer(f, HideText, this, true);
                _currIndex++;
            }
            else PlayComplete();
        }

        #endregion

        #region Unity Lifecycle

        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
        }
        #endregion
    }
}
