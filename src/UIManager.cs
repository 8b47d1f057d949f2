/*
 * Coordinates the main UI. Awake subscribes to the game status, quality and color change events
 * and caches the Canvas and CanvasScaler. Start registers the swipe handler, fits the scaler to
 * the screen and may open the hint. Status events swap the main and game widgets and record the
 * front one in CurrWidget, which gates theme swipes. Each frame, Update writes the distance label,
 * and each color change retints that label and the shared UI material.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Swipes change the theme only while this is main.
        /// </summary>
        public static UIManager.WidgetEnum CurrWidget;
        public static UIManager Instance;
        /// <summary>
        /// Set by ScalerAdjust from Canvas.scaleFactor, and reciprocal to UIToScreenFactor: a scale
        /// factor of 2 gives 2 and 0.5.
        /// </summary>
        public static float ScreenToUIFactor;
        public static float UIToScreenFactor;
        public static float ObjectOnUIScale;
        public static Canvas Canvas;
        public static CanvasScaler Scaler;
        public static float RatioRatio;
        public Button changeColorBtn;
        public Text debugText;

        public Material blurMaterial;
        public Image[] shieldArr;
        public Color shieldColor;
        public Material uiMaterial;

        public float uiMatVFactor = 0.6f;
        public float uiMatSFactor = 0.5f;

        public Text voyageText;

        /// <summary>
        /// Returns from the book view to main and runs the same theme-unlock and skin checks as the
        /// Idle status.
        /// </summary>
        public void PostcardShieldClicked()
        {
            CurrWidget = UIManager.WidgetEnum.main;
            BookWidget.Instance.Close();
            MainWidget.Instance.Open();
            NewUnlockedThemeCheck();
            SkinManager.CheckSkinTexture();
        }

        public void SettingsCGHide()
        {
            CurrWidget = UIManager.WidgetEnum.main;
            SettingWidget.Instance.Close();
            MainWidget.Instance.Open();
        }

        public void ZenShieldClicked()
        {
            CurrWidget = UIManager.WidgetEnum.main;
            ZenWidget.Instance.Close();
            MainWidget.Instance.Open();
        }

        private void ColorChangeHandler(Color color, float duration)
        {
            var dummyColor = color;
            // The label gets the new color at 60 percent of its alpha. The material gets HSV value
            // times uiMatVFactor and saturation times uiMatSFactor, with the hue kept: with the
            // defaults, value 1 and saturation 0.8 become 0.6 and 0.4.
            dummyColor.a *= .6f;
            voyageText.DOColor(dummyColor, duration);

            Vector3 hsv = KUtils.RGBToHSV(color);
            hsv.z *= uiMatVFactor;
            hsv.y *= uiMatSFactor;
            color = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
            uiMaterial.DOColor(color, "_TintColor", duration);
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                // Idle returns to main and Gaming swaps main for game. Ending only closes the game
                // widget, so CurrWidget stays game until Idle.
                case GameManager.GameStatusEnum.Idle:
                    MainWidget.Instance.Open();
                    CurrWidget = UIManager.WidgetEnum.main;
                    NewUnlockedThemeCheck();
                    SkinManager.CheckSkinTexture();
                    break;

                case GameManager.GameStatusEnum.Ending:
                    GameWidget.Instance.Close();
                    break;

                case GameManager.GameStatusEnum.Gaming:
                    MainWidget.Instance.Close();
                    GameWidget.Instance.Open();
                    CurrWidget = UIManager.WidgetEnum.game;
                    break;
            }
        }

        private void NewUnlockedThemeCB(WSimpleBundle bundle)
        {
            RenderManager.ChangeTheme(PiecesManager.LastUnlockedTheme);
            PiecesManager.NewThemeUnlockFlag = false;
        }

        /// <summary>
        /// With an unlock pending, waits 3 s, switches to the last unlocked theme and clears the
        /// flag; until then SwipeCallback ignores swipes.
        /// </summary>
        private void NewUnlockedThemeCheck()
        {
            if (PiecesManager.NewThemeUnlockFlag)
                WTimerManager.AddTimer(3f, NewUnlockedThemeCB, this);
        }

        private void QualityChangeHandler(KQuality.QualityEnum quality)
        {
            // High uses blurMaterial with a black tint; any other level drops to the Image's
            // default material tinted with shieldColor.
            if (quality == KQuality.QualityEnum.High)
            {
                for (int i = 0; i < shieldArr.Length; i++)
                {
                    shieldArr[i].material = blurMaterial;
                    shieldArr[i].color = Color.black;
                }
            }
            else
            {
                for (int i = 0; i < shieldArr.Length; i++)
                {
                    shieldArr[i].material = null;
                    shieldArr[i].color = shieldColor;
                }
            }
        }

        private void ScalerAdjust()
        {
            // ratio is height over width. Below 0.563 the match slides toward height: 0.45 gives
            // 0.113/0.063 ≈ 1.79, which Lerp clamps to 1. Above 0.563 it slides toward width: 0.75
            // gives a factor of 1 and a match of 0. A ratio of 0.5625 stays near 0.5.
            float ratio = (float) Screen.height / Screen.width;
            RatioRatio = 0.5633803f / ratio;

            if (ratio < 0.563f)
            {
                float factor = (0.563f - ratio) / 0.063f;
                Scaler.matchWidthOrHeight = Mathf.Lerp(.5f, 1, factor);
            }
            else
            {
                float factor = (ratio - 0.563f) / 0.187f;
                Scaler.matchWidthOrHeight = Mathf.Lerp(.5f, 0f, factor);
            }

            UIToScreenFactor = Canvas.scaleFactor;
            ScreenToUIFactor = 1 / Canvas.scaleFactor;

            // At 1920 by 1080 this is log10(17.78) ≈ 1.25 minus 0.0005, about 1.249; 1024 by 768
            // gives about 1.125 − 0.187 ≈ 0.938.
            ObjectOnUIScale = Mathf.Log(10f * Screen.width / Screen.height, 10f) - Mathf.Abs(ratio - 0.563f);
        }

        private void SwipeCallback(WSwipeData data)
        {
            if (CurrWidget == UIManager.WidgetEnum.main && !PiecesManager.NewThemeUnlockFlag)
            {
                // Left moves to the next theme and right to the previous one; other directions do
                // nothing.
                if (data.direction4 == WInputController.Direction4Enum.LEFT)
                {
                    RenderManager.NextTheme();
                }
                else if (data.direction4 == WInputController.Direction4Enum.RIGHT)
                {
                    RenderManager.PrevTheme();
                }
            }
        }

        private void Awake()
        {
            Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;
            KQuality.QualityChangeEvent += QualityChangeHandler;
            RenderManager.ColorChange += ColorChangeHandler;

            Canvas = GetComponent<Canvas>();
            Scaler = GetComponent<CanvasScaler>();
        }

        private void Start()
        {
            WSwipeRecognizer<WSwipeData>.Register(SwipeCallback);
            ScalerAdjust();
            // GetInt returns 0 when the key is unset, so the hint opens until a nonzero
            // HintShowFlag is stored.
            if (PlayerPrefs.GetInt("HintShowFlag", 0) == 0)
                HintWidget.Instance.Open();
        }

        private void Update()
        {
            // During a run the label shows the single-run distance, otherwise the total, to one
            // decimal: 12.34 becomes 12.3KM, or 12.3公里 for zh-CN.
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming || GameManager.CurrStatus == GameManager.GameStatusEnum.Ending)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN")
                    voyageText.text = GameManager.SingleVoyage.ToString("F1") + "公里";
                else
                    voyageText.text = GameManager.SingleVoyage.ToString("F1") + "KM";
            }
            else
            {
                if (I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN")
                    voyageText.text = GameManager.Voyage.ToString("F1") + "公里";
                else
                    voyageText.text = GameManager.Voyage.ToString("F1") + "KM";
            }
            // In the editor the scaler is refitted every frame, so changes to the game view size
            // take effect.
            if (Application.isEditor)
                ScalerAdjust();
        }

        public enum WidgetEnum
        {
            main,
            setting,
            postcard,
            game,
            zen,
            music,
            immersion,
            skin
        }
    }
}
