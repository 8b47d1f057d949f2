using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    /// <summary>
    /// Immersion mode screen: start a round in the Immersion theme, or go back to the main screen.
    /// </summary>
    public class ImmersionWidget : MonoBehaviour
    {
        public Button startBtn;
        public Button backBtn;

        private CanvasGroup _cg;

        public static ImmersionWidget Instance;

        public void Close()
        {
            _cg.DOFade(0, .5f);
            _cg.blocksRaycasts = false;
            AudioManager.PlayWidget();
        }

        public void Open()
        {
            _cg.DOFade(1, .5f);
            _cg.blocksRaycasts = true;
            AudioManager.PlayWidget();
        }

        private void BackClicked()
        {
            Close();
            UIManager.CurrWidget = UIManager.WidgetEnum.main;
            MainWidget.Instance.Open();
        }

        /// <summary>
        /// The theme changes first, so the round's music and colours are Immersion's.
        /// RenderManager returns to the previous theme when the round ends.
        /// </summary>
        private void StartClicked()
        {
            Close();
            RenderManager.ChangeTheme(GameManager.ThemeEnum.Immersion);
            GameManager.Game(GameManager.GameTypeEnum.Immersion);
            AudioManager.PlayStart();
        }

        private void Awake()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            startBtn.onClick.AddListener(StartClicked);
            backBtn.onClick.AddListener(BackClicked);
        }
    }
}
