// Stand-in for Unity's UnityEngine.UI Selectable, Button, Toggle, ToggleGroup and Slider (Unity is not
// on this machine): their values and events behave as Unity's; the host presses them as a tap would.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>False if this or a CanvasGroup on it or above it (up to one that ignores its parents) is not interactable.</summary>
        public virtual bool IsInteractable() {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent) {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (cg == null || !cg.enabled) continue;
                if (!cg.interactable) return false;
                if (cg.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A tap: onClick, if the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn;
        private ToggleGroup _group;

        public bool isOn {
            get { return _isOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group {
            get { return _group; }
            set {
                if (_group != null) _group.toggles.Remove(this);
                _group = value;
                if (_group == null) return;
                _group.toggles.Add(this);
                if (_isOn) _group.NotifyToggleOn(this, true);
            }
        }

        public void SetIsOnWithoutNotify(bool value) {
            Set(value, false);
        }

        /// <summary>A tap flips it, if it is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }

        /// <summary>
        /// As Unity: in an active group, turning on turns the others off; the last one on cannot be
        /// turned off unless allowSwitchOff (it stays on, and still raises onValueChanged(true)).
        /// </summary>
        private void Set(bool value, bool sendCallback) {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && isActiveAndEnabled) {
                if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)) {
                    _isOn = true;
                    _group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(_isOn);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public bool AnyTogglesOn() {
            return toggles.Exists(t => t.isOn);
        }

        /// <summary>Turns every other toggle of the group off (each raises its own event if sendCallback).</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true) {
            foreach (Toggle t in toggles.ToArray()) {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        private float _minValue, _maxValue = 1, _value;

        public float minValue {
            get { return _minValue; }
            set { _minValue = value; Set(_value); }
        }

        public float maxValue {
            get { return _maxValue; }
            set { _maxValue = value; Set(_value); }
        }

        /// <summary>Clamped to minValue..maxValue; onValueChanged is raised when it changes.</summary>
        public float value {
            get { return _value; }
            set { Set(value); }
        }

        private void Set(float input) {
            float v = Math.Min(Math.Max(input, _minValue), _maxValue);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }
}
