/*
 * Settings panel for which of eight color bands are enabled and the saturation and value ranges,
 * written straight into RenderManager. RenderManager.ColorEnable is a bitmask, with bit 0 for red
 * through bit 7 for white. Start calls Refresh before attaching the listeners, so setting the
 * initial isOn values does not fire the handlers. The sliders work in 0–1 and are mapped into
 * RenderManager's Saturation_Low..High and Value_Low..High ranges with CalValueByLimit; Refresh
 * maps stored values back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Data;

namespace Weltavex
{
    public class ColorSettingWidget : MonoBehaviour
    {
        public static ColorSettingWidget Instance;
        public Toggle redToggle;
        public Toggle orangeToggle;
        public Toggle yellowToggle;
        public Toggle greenToggle;
        public Toggle cyanToggle;
        public Toggle blueToggle;
        public Toggle purpleToggle;
        public Toggle whiteToggle;
        public MinMaxSlider saturationSlider;
        public MinMaxSlider valueSlider;
        private CanvasGroup _cg;
        
        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            _cg.blocksRaycasts = false;
            AudioManager.PlayWidget();
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;
            AudioManager.PlayWidget();
        }

        /// <summary>
        /// Applies one font size to the label of each of the two sliders.
        /// </summary>
        public void ChangeFontSize(int size)
        {
            saturationSlider.GetComponentInChildren<Text>().fontSize = size;
            valueSlider.GetComponentInChildren<Text>().fontSize = size;
        }

        /// <summary>
        /// Sets or clears bit index in ColorEnable, for example index 2 gives mask 4. Unchecking is
        /// refused when RenderManager.CurrColorArr has exactly one entry, so the last color cannot
        /// be turned off.
        /// </summary>
        private void ColorChecked(bool check, int index, Toggle toggle)
        {
            if (RenderManager.CurrColorArr.Count != 1 || check)
            {
                if (check)
                {
                    RenderManager.ColorEnable |= 1 << index;
                }
                else
                {
                    RenderManager.ColorEnable &= ~(1 << index);
                }
                ToggleRefresh(toggle);
            }
            else
            {
                // Flipping isOn back raises onValueChanged again with check true, so this handler
                // runs a second time through the enable branch.
                toggle.isOn = !toggle.isOn;
            }
            AudioManager.PlayButtonTurn(toggle.isOn);
        }

        private void RedChecked(bool check)
        {
            ColorChecked(check, 0, redToggle);
        }

        private void OrangeChecked(bool check)
        {
            ColorChecked(check, 1, orangeToggle);
        }

        private void YellowChecked(bool check)
        {
            ColorChecked(check, 2, yellowToggle);
        }

        private void GreenChecked(bool check)
        {
            ColorChecked(check, 3, greenToggle);
        }

        private void CyanChecked(bool check)
        {
            ColorChecked(check, 4, cyanToggle);
        }

        private void BlueChecked(bool check)
        {
            ColorChecked(check, 5, blueToggle);
        }

        private void PurpleChecked(bool check)
        {
            ColorChecked(check, 6, purpleToggle);
        }

        private void WhiteChecked(bool check)
        {
            ColorChecked(check, 7, whiteToggle);
        }

        private void SaturationMinChanged(float value)
        {
            // Converts the slider's 0–1 position into the Saturation_Low..Saturation_High range
            // before storing it.
            value = value.CalValueByLimit(0, 1, RenderManager.Saturation_Low, RenderManager.Saturation_High, true);
            RenderManager.SaturationLow = value;
        }

        private void SaturationMaxChanged(float value)
        {
            value = value.CalValueByLimit(0, 1, RenderManager.Saturation_Low, RenderManager.Saturation_High, true);
            RenderManager.SaturationHigh = value;
        }

        /// <summary>
        /// An enabled toggle fades to full alpha and a disabled one to 0.6; DOKill first stops a
        /// previous fade so quick clicks do not fight.
        /// </summary>
        private void ToggleRefresh(Toggle toggle)
        {
            CanvasGroup cg = toggle.GetComponent<CanvasGroup>();
            cg.DOKill();
            if (toggle.isOn)
            {
                cg.DOFade(1, 0.2f);
            }
            else
            {
                cg.DOFade(0.6f, 0.2f);
            }
        }

        private void ValueMinChanged(float value)
        {
            // Converts the slider's 0–1 position into the Value_Low..Value_High range before
            // storing it.
            value = value.CalValueByLimit(0, 1, RenderManager.Value_Low, RenderManager.Value_High, true);
            RenderManager.ValueLow = value;
        }

        private void ValueMaxChanged(float value)
        {
            value = value.CalValueByLimit(0, 1, RenderManager.Value_Low, RenderManager.Value_High, true);
            RenderManager.ValueHigh = value;
        }

        private void Refresh()
        {
            // Masks 1, 2, 4 … 128 match indices 0–7 passed to ColorChecked by the per-color
            // handlers.
            redToggle.isOn = (RenderManager.ColorEnable & 1) == 1;
            ToggleRefresh(redToggle);
            orangeToggle.isOn = (RenderManager.ColorEnable & 2) == 2;
            ToggleRefresh(orangeToggle);
            yellowToggle.isOn = (RenderManager.ColorEnable & 4) == 4;
            ToggleRefresh(yellowToggle);
            greenToggle.isOn = (RenderManager.ColorEnable & 8) == 8;
            ToggleRefresh(greenToggle);
            cyanToggle.isOn = (RenderManager.ColorEnable & 16) == 16;
            ToggleRefresh(cyanToggle);
            blueToggle.isOn = (RenderManager.ColorEnable & 32) == 32;
            ToggleRefresh(blueToggle);
            purpleToggle.isOn = (RenderManager.ColorEnable & 64) == 64;
            ToggleRefresh(purpleToggle);
            whiteToggle.isOn = (RenderManager.ColorEnable & 128) == 128;
            ToggleRefresh(whiteToggle);

            float sMin = RenderManager.SaturationLow;
            float sMax = RenderManager.SaturationHigh;
            // Inverse of the handler mapping: stored values are brought back into 0–1 slider
            // positions.
            sMin = sMin.CalValueByLimit(RenderManager.Saturation_Low, RenderManager.Saturation_High, 0, 1, true);
            sMax = sMax.CalValueByLimit(RenderManager.Saturation_Low, RenderManager.Saturation_High, 0, 1, true);
            saturationSlider.SetValue(sMin, sMax);

            float vMin = RenderManager.ValueLow;
            float vMax = RenderManager.ValueHigh;
            vMin = vMin.CalValueByLimit(RenderManager.Value_Low, RenderManager.Value_High, 0, 1, true);
            vMax = vMax.CalValueByLimit(RenderManager.Value_Low, RenderManager.Value_High, 0, 1, true);
            valueSlider.SetValue(vMin, vMax);
        }

        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
            // The first child's button closes the panel.
            transform.GetChild(0).GetComponent<Button>().onClick.AddListener(Close);
            Refresh();
            redToggle.onValueChanged.AddListener(RedChecked);
            orangeToggle.onValueChanged.AddListener(OrangeChecked);
            yellowToggle.onValueChanged.AddListener(YellowChecked);
            greenToggle.onValueChanged.AddListener(GreenChecked);
            cyanToggle.onValueChanged.AddListener(CyanChecked);
            blueToggle.onValueChanged.AddListener(BlueChecked);
            purpleToggle.onValueChanged.AddListener(PurpleChecked);
            whiteToggle.onValueChanged.AddListener(WhiteChecked);
            saturationSlider.minChanged += SaturationMinChanged;
            saturationSlider.maxChanged += SaturationMaxChanged;
            valueSlider.minChanged += ValueMinChanged;
            valueSlider.maxChanged += ValueMaxChanged;
        }
    }
}
