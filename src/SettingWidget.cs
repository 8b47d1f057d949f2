/*
 * Runs the settings panel. Start wires each toggle, slider and button to a handler and caches the
 * CanvasGroup. Open fades the panel in and copies the current language, input mode, Y inversion,
 * quality and sensitivity from the static managers onto the controls. Each handler writes a user
 * change back to those managers. The language handlers also resize label fonts: one size pair for
 * English and the two Chinese codes, and a smaller pair for the rest. Open uses _cg, and other
 * code reaches the panel through Instance, both of which Start sets, so Start must run before Open
 * or Close.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class SettingWidget : MonoBehaviour
    {
        /// <summary>
        /// Set in Start to the instance that started last; UIManager.SettingsCGHide reaches the
        /// panel through it.
        /// </summary>
        public static SettingWidget Instance;

        /// <summary>
        /// Cached in Start; its alpha and blocksRaycasts hold whether the panel is visible and
        /// whether it takes input.
        /// </summary>
        private CanvasGroup _cg;

        public GameObject languages;
        public Toggle englishToggle;
        public Toggle simpleToggle;
        public Toggle traditionalToggle;
        public Toggle portuguesBRToggle;
        public Toggle russianToggle;
        public Toggle ukrainianToggle;
        public Toggle arabicToggle;
        public Toggle hungarianToggle;

        public Toggle touchToggle;
        public Toggle secureTouchToggle;
        public Toggle gyroToggle;
        public Toggle yInverseToggle;
        public Slider sensitivitySlider;

        public Toggle performanceToggle;
        public Toggle qualityToggle;

        public Button colorSettingButton;
        public Button restoreButton;
        public Button aboutButton;
        public Button helpButton;
        public Text versionText;
        private static Dictionary<string, int> gm;

        /// <summary>
        /// The Default pair is used for en-US, zh-CN and zh-TW, the Other pair for pt-BR, ru, uk,
        /// ar and hu; the first size of each pair goes to toggle and slider labels, the second to
        /// button labels.
        /// </summary>
        public int fontSizeDefault1 = 23;
        public int fontSizeDefault2 = 21;
        public int fontSizeOther1 = 18;
        public int fontSizeOther2 = 17;

        public void Close()
        {
            // The fade takes half a second, but raycasts are cut at once, so the panel stops
            // taking input while it is still fading out.
            _cg.DOFade(0, .5f);
            _cg.blocksRaycasts = false;
            AudioManager.PlayWidget();
        }

        public void Open()
        {
            _cg.DOFade(1, .5f);
            _cg.blocksRaycasts = true;
            // Setting isOn fires onValueChanged when the value actually changes, so the matching
            // handler below may run and store the same setting back in its manager.
            yInverseToggle.isOn = InputManager.YInverse;
            AdjustLanguage();
            // Only Gyro and Touch are mapped; any other input type leaves the input toggles as
            // they were.
            switch (InputManager.InputType)
            {
                case InputManager.inputTypeEnum.Gyro:
                    gyroToggle.isOn = true;
                    break;
                case InputManager.inputTypeEnum.Touch:
                    // Touch is split across two toggles by SecureTouchFlag, matching what
                    // SecureTouchChecked and TouchChecked write.
                    if (InputManager.SecureTouchFlag)
                        secureTouchToggle.isOn = true;
                    else
                        touchToggle.isOn = true;
                    break;
            }

            InputGroupRefresh(InputManager.InputType);
            // Any quality other than High is shown on the performance toggle.
            if (KQuality.Quality == KQuality.QualityEnum.High)
                qualityToggle.isOn = true;
            else
                performanceToggle.isOn = true;
            // If the value differs, assigning it fires SensitivityChanged, which stores the same
            // value again.
            sensitivitySlider.value = InputManager.Sensitivity;
            AudioManager.PlayWidget();
        }

        private void AboutClicked()
        {
            // Switches the game to its About mode, then fades the settings panel out.
            GameManager.Game(GameManager.GameTypeEnum.About);

            Close();
        }

        private void AdjustLanguage()
        {
            // Maps the active I2 localization code to its toggle and font sizes; a code not listed
            // here changes neither.
            switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                case "en-US":
                    englishToggle.isOn = true;
                    ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
                    break;
                case "zh-CN":
                    simpleToggle.isOn = true;
                    ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
                    break;
                case "zh-TW":
                    traditionalToggle.isOn = true;
                    ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
                    break;
                case "pt-BR":
                    portuguesBRToggle.isOn = true;
                    ChangeFontSize(fontSizeOther1, fontSizeOther2);
                    break;
                case "ru":
                    russianToggle.isOn = true;
                    ChangeFontSize(fontSizeOther1, fontSizeOther2);
                    break;
                case "uk":
                    ukrainianToggle.isOn = true;
                    ChangeFontSize(fontSizeOther1, fontSizeOther2);
                    break;
                case "ar":
                    arabicToggle.isOn = true;
                    ChangeFontSize(fontSizeOther1, fontSizeOther2);
                    break;
                case "hu":
                    hungarianToggle.isOn = true;
                    ChangeFontSize(fontSizeOther1, fontSizeOther2);
                    break;
            }
        }

        /// <summary>
        /// Acts only when the toggle turns on; an off event is ignored, so only the newly chosen
        /// language is applied.
        /// </summary>
        private void ArabicChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "ar";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeOther1, fontSizeOther2);
            }
        }

        /// <summary>
        /// Pushes the sizes to the first Text found under each control, then passes size1 to the
        /// color settings panel.
        /// </summary>
        private void ChangeFontSize(int size1, int size2)
        {
            gyroToggle.GetComponentInChildren<Text>().fontSize = size1;
            secureTouchToggle.GetComponentInChildren<Text>().fontSize = size1;
            touchToggle.GetComponentInChildren<Text>().fontSize = size1;
            yInverseToggle.GetComponentInChildren<Text>().fontSize = size1;
            sensitivitySlider.GetComponentInChildren<Text>().fontSize = size1;
            qualityToggle.GetComponentInChildren<Text>().fontSize = size1;
            performanceToggle.GetComponentInChildren<Text>().fontSize = size1;

            colorSettingButton.GetComponentInChildren<Text>().fontSize = size2;
            // Passes true so the label is still found after Start has deactivated the restore
            // button.
            restoreButton.GetComponentInChildren<Text>(true).fontSize = size2;

            // Needs ColorSettingWidget.Instance to be set, since this runs on every language
            // change and on every Open.
            ColorSettingWidget.Instance.ChangeFontSize(size1);
        }


        private void ColorSettingClicked()
        {
            ColorSettingWidget.Instance.Open();
        }

        private void EnglishChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
            }
        }

        /// <summary>
        /// Switching to gyro also hides the help button through InputGroupRefresh.
        /// </summary>
        private void GyroChecked(bool check)
        {
            if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Gyro;
                InputGroupRefresh(InputManager.InputType);
                AudioManager.PlayButtonTurn(true);
            }
        }

        private void HelpClicked()
        {
            Close();
            GameManager.Game(GameManager.GameTypeEnum.TouchGuide);
        }

        private void HungarianChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "hu";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeOther1, fontSizeOther2);
            }
        }

        /// <summary>
        /// Shows the help button only while the input type is Touch, plain or secure. It reads
        /// InputManager.InputType, so callers set that first.
        /// </summary>
        private void InputGroupRefresh(InputManager.inputTypeEnum input)
        {
            helpButton.gameObject.SetActive(InputManager.InputType == InputManager.inputTypeEnum.Touch);
        }

        /// <summary>
        /// Performance maps to the Low quality level; QualityChecked sets High.
        /// </summary>
        private void PerformanceChecked(bool check)
        {
            if (check)
            {
                KQuality.Quality = KQuality.QualityEnum.Low;
                AudioManager.PlayButtonTurn(true);
            }
        }

        private void PortugueseBRChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "pt-BR";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeOther1, fontSizeOther2);
            }
        }

        private void QualityChecked(bool check)
        {
            if (check)
            {
                KQuality.Quality = KQuality.QualityEnum.High;
                AudioManager.PlayButtonTurn(true);
            }
        }

        /// <summary>
        /// Shows the busy indicator while the platform restores purchases; RestoreClickedCB closes
        /// it again.
        /// </summary>
        private void RestoreClicked()
        {
            IndicatorWidget.Instance.Open();
            KPlatformNew.RestoreProducts(RestoreClickedCB);
        }

        private void RestoreClickedCB(int code, object obj)
        {
            IndicatorWidget.Instance.Close();
            // Only code 0 sets ZenUnlockFlag; any other code just closes the indicator and leaves
            // the flag as it was.
            if (code == 0)
            {
                GameManager.ZenUnlockFlag = true;
            }
        }

        private void RussianChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "ru";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeOther1, fontSizeOther2);
            }
        }

        /// <summary>
        /// Secure touch and plain touch share the Touch input type and differ only in
        /// SecureTouchFlag.
        /// </summary>
        private void SecureTouchChecked(bool check)
        {
            if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Touch;
                InputManager.SecureTouchFlag = true;
                InputGroupRefresh(InputManager.InputType);
                AudioManager.PlayButtonTurn(true);
            }
        }

        /// <summary>
        /// Stores each slider move at once; the only range is the slider's own.
        /// </summary>
        private void SensitivityChanged(float value)
        {
            InputManager.Sensitivity = value;
        }

        private void SimpleChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-CN";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
            }
        }

        private void TouchChecked(bool check)
        {
            if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Touch;
                InputManager.SecureTouchFlag = false;
                InputGroupRefresh(InputManager.InputType);
                AudioManager.PlayButtonTurn(true);
            }
        }

        private void TraditionalChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-TW";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeDefault1, fontSizeDefault2);
            }
        }

        private void UkrainianChecked(bool check)
        {
            if (check)
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "uk";
                AudioManager.PlayButtonTurn(true);
                ChangeFontSize(fontSizeOther1, fontSizeOther2);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this runs for both states, and the sound call gets the new
        /// state rather than always true.
        /// </summary>
        private void YInverseChanged(bool check)
        {
            InputManager.YInverse = check;
            AudioManager.PlayButtonTurn(check);
        }

        /// <summary>
        /// Sets Instance and caches the CanvasGroup before wiring listeners, so Open, Close and the
        /// handlers can use them.
        /// </summary>
        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();

            englishToggle.onValueChanged.AddListener(EnglishChecked);
            simpleToggle.onValueChanged.AddListener(SimpleChecked);
            traditionalToggle.onValueChanged.AddListener(TraditionalChecked);
            portuguesBRToggle.onValueChanged.AddListener(PortugueseBRChecked);
            russianToggle.onValueChanged.AddListener(RussianChecked);
            ukrainianToggle.onValueChanged.AddListener(UkrainianChecked);

            arabicToggle.onValueChanged.AddListener(ArabicChecked);
            // The Arabic label is passed once through I2's ApplyRTLfix at startup; language
            // changes later do not redo it.
            var t = arabicToggle.GetComponentInChildren<Text>();
            t.text = I2.Loc.LocalizationManager.ApplyRTLfix(t.text);

            hungarianToggle.onValueChanged.AddListener(HungarianChecked);

            gyroToggle.onValueChanged.AddListener(GyroChecked);
            touchToggle.onValueChanged.AddListener(TouchChecked);
            secureTouchToggle.onValueChanged.AddListener(SecureTouchChecked);
            yInverseToggle.onValueChanged.AddListener(YInverseChanged);
            sensitivitySlider.onValueChanged.AddListener(SensitivityChanged);

            performanceToggle.onValueChanged.AddListener(PerformanceChecked);
            qualityToggle.onValueChanged.AddListener(QualityChecked);

            colorSettingButton.onClick.AddListener(ColorSettingClicked);

            aboutButton.onClick.AddListener(AboutClicked);
            helpButton.onClick.AddListener(HelpClicked);
            restoreButton.onClick.AddListener(RestoreClicked);
            // The restore button starts hidden, which is why ChangeFontSize searches inactive
            // children for its label.
            restoreButton.gameObject.SetActive(false);

            versionText.text = "v" + GameManager.Instance.version;
        }
    }
}
