using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Busy overlay shown while a purchase or restore waits for its answer; it blocks input and
    /// the back key (InputManager checks ShowFlag).
    /// </summary>
    public class IndicatorWidget : MonoBehaviour
    {
        /// <summary>
        /// Unscaled seconds after which the overlay closes by itself, since a failed purchase
        /// may never call Close.
        /// </summary>
        public float maxDuration = 10f;

        private CanvasGroup _cg;
        private float _openTS;

        public static IndicatorWidget Instance;
        public static bool ShowFlag;

        public void Close()
        {
            _cg.DOFade(0, .3f).SetUpdate(true);
            _cg.blocksRaycasts = false;
            ShowFlag = false;
        }

        public void Open()
        {
            _cg.DOFade(1, .3f).SetUpdate(true);
            _cg.blocksRaycasts = true;
            ShowFlag = true;
            _openTS = Time.unscaledTime;
        }

        private void Awake()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
            ShowFlag = false;
        }

        private void Update()
        {
            if (ShowFlag && Time.unscaledTime - _openTS >= maxDuration)
                Close();
        }
    }
}
