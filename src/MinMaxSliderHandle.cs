/*
 * Raises valueChanged with each drag event on this object; MinMaxSlider subscribes for both
 * handles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Weltavex
{
	public class MinMaxSliderHandle : MonoBehaviour, IDragHandler
	{
		public Action<PointerEventData> valueChanged;

		public void OnDrag(PointerEventData data)
		{
			if (this.valueChanged != null)
			{
				this.valueChanged(data);
			}
		}
	}
}
