/*
 * A two-handle range slider with values from 0 to 1. A drag on either handle arrives through its
 * MinMaxSliderHandle and is turned into a value across the slider's width. The value is clamped so
 * max stays at least minDiff above min, reported through minChanged and maxChanged, and drawn by
 * SetValue. SetValue only places the handles and the fill and raises no callbacks. Sizes are
 * cached once in Awake, so later size changes are not picked up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Weltavex
{
	public class MinMaxSlider : MonoBehaviour
	{
		public float minDiff = .1f;
		public Action<float> minChanged;
		public Action<float> maxChanged;
		public MinMaxSliderHandle minHandle;
		public MinMaxSliderHandle maxHandle;
		public RectTransform fillTrans;
		private RectTransform _rectTrans;
		private RectTransform _minTrans;
		private RectTransform _maxTrans;
		private RectTransform _fillChildTrans;


		private float _min;
		private float _max;
		private float _sliderWidth;
		private float _minX;
		private float _maxX;
		private float _midX;
		private float _fillWidth;

		private Vector2 _minV2;
		private Vector2 _maxV2;

		private float _fillOriginWidth;

		public void SetValue(float minValue, float maxValue)
		{
			_min = minValue;
			_max = maxValue;

			// Min
			_minX = (_min - .5f ) * this._sliderWidth;
			// Values map to x relative to the slider centre: with a width of 400, a value of 0.25
			// gives (0.25 − 0.5) × 400 = −100.
			this._minTrans.localPosition = new Vector2(_minX, this._minTrans.localPosition.y);

			// Max
			_maxX = (_max - .5f ) * this._sliderWidth;
			this._maxTrans.localPosition = new Vector2(_maxX, this._maxTrans.localPosition.y);


			// Fill
			if (this.fillTrans != null)
			{
				// The fill's centre and width use the fill's original width. With min 0.2, max 0.6
				// and a width of 400, the centre is (0.2 + 0.2 − 0.5) × 400 = −40 and the width is
				// 160.
				_midX = ((_max - _min)*.5f + _min - .5f) * this._fillOriginWidth;
				_fillWidth = (_max - _min) * this._fillOriginWidth;
				this.fillTrans.localPosition = new Vector2(_midX, this.fillTrans.localPosition.y);
				this.fillTrans.sizeDelta = new Vector2(this._fillWidth, this.fillTrans.sizeDelta.y);

				if(this._fillChildTrans != null)
				{
					// The child moves by −midX, so it stays at a fixed place relative to the
					// slider while the fill shifts.
					this._fillChildTrans.localPosition = new Vector2(-_midX, this._fillChildTrans.localPosition.y);
				}
			}
		}
		#region private

		private void Init()
		{
			this._rectTrans = GetComponent<RectTransform>();
			this._minTrans = this.minHandle.GetComponent<RectTransform>();
			this._maxTrans = this.maxHandle.GetComponent<RectTransform>();
			// The fill's first child must be a RectTransform; SetValue counter-shifts it.
			this._fillChildTrans = this.fillTrans.GetChild(0).GetComponent<RectTransform>();
			this._sliderWidth = this._rectTrans.sizeDelta.x;
			this.minHandle.valueChanged += this.OnMinChanged;
			this.maxHandle.valueChanged += this.OnMaxChanged;
			this._fillOriginWidth = this.fillTrans.sizeDelta.x;
		}

		private void OnMinChanged(PointerEventData data)
		{
			// If the pointer cannot be mapped into the slider rectangle, the drag is ignored.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rectTrans, data.position, data.enterEventCamera, out this._minV2))
			{
				// Update Min
				this._min = (this._minV2.x + this._sliderWidth*.5f )/ this._sliderWidth;
				// With a width of 400 and a local x of 40, min = (40 + 200) / 400 = 0.6. Clamping
				// to 1 − minDiff leaves room for max.
				this._min = Mathf.Clamp(this._min, 0, 1 - this.minDiff);
				if (this.minChanged != null)
				{
					this.minChanged(this._min);
				}


				// Check Max
				if (this._max < this._min + this.minDiff)
				{
					// Min is reported before max is pushed. With min 0.6, minDiff 0.1 and max
					// 0.65, max becomes 0.7 and maxChanged fires second.
					this._max = this._min + minDiff;
					if (this.maxChanged != null)
					{
						this.maxChanged(this._max);
					}
				}

				this.SetValue(this._min, this._max);
			}
		}

		private void OnMaxChanged(PointerEventData data)
		{
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rectTrans, data.position, data.enterEventCamera, out this._maxV2))
			{
				// Update Max
				this._max = (this._maxV2.x + this._sliderWidth*.5f )/ this._sliderWidth;
				// Mirrors OnMinChanged: max stays within minDiff to 1, and min is pulled down when
				// the two come closer than minDiff.
				this._max = Mathf.Clamp(this._max, this.minDiff, 1);
				if (this.maxChanged != null)
				{
					this.maxChanged(this._max);
				}


				// Check Min
				if (this._min > this._max - minDiff)
				{
					this._min = this._max - minDiff;
					if (this.minChanged != null)
					{
						this.minChanged(this._min);
					}
				}

				this.SetValue(this._min, this._max);
			}
		}
		#endregion private

		#region MonoBehaviour

		private void Awake()
		{
			this.Init();
		}
		#endregion MonoBehaviour
	}
}
