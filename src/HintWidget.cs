using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    /// <summary>
    /// First-launch hint. UIManager opens it until it has been closed once (HintShowFlag). Fades
    /// run on unscaled time, since the touch guide may pause the game right after it closes.
    /// </summary>
    public class HintWidget : MonoBehaviour
    {
        public Button closeBtn;

        private CanvasGroup _cg;

        public static HintWidget Instance;

        public void Close()
        {
            _cg.DOFade(0, .5f).SetUpdate(true);
            _cg.blocksRaycasts = false;
            PlayerPrefs.SetInt("HintShowFlag", 1);
            AudioManager.PlayWidget();
        }

        public void Open()
        {
            _cg.DOFade(1, .5f).SetUpdate(true);
            _cg.blocksRaycasts = true;
        }

        /// <summary>
        /// Set in Awake, since UIManager's Start may open the hint first.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            closeBtn.onClick.AddListener(Close);
        }
    }
}
