using System;
using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Feeds the device's touches to the registered recognizers. Needs no object in the scene: the
    /// first Register creates a hidden driver object that lives across scene loads. It runs in
    /// Update on unscaled time, so gestures still work while the game is paused.
    /// </summary>
    public class WInputController : MonoBehaviour
    {
        public enum Direction4Enum
        {
            UP,
            DOWN,
            LEFT,
            RIGHT,
            NONE
        }

        #region Private Property

        /// <summary>
        /// A finger that moves less than this many pixels counts as staying put.
        /// </summary>
        private const float _StayDistance = 30f;

        private static WInputController _Instance;
        private static List<WRecognizer> _RecognizerList = new List<WRecognizer>();

        #endregion
        #region Public Method

        public static bool IsStay(Vector2 a, Vector2 b)
        {
            return (a - b).sqrMagnitude <= _StayDistance * _StayDistance;
        }

        public static void RemoveRecognizer(WRecognizer recognizer)
        {
            _RecognizerList.Remove(recognizer);
        }

        internal static void AddRecognizer(WRecognizer recognizer)
        {
            if (_Instance == null)
            {
                GameObject go = new GameObject("WInputController");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<WInputController>();
            }
            _RecognizerList.Add(recognizer);
        }

        #endregion
        #region Unity Lifecycle

        private void Update()
        {
            Touch[] touches = Input.touches;
            // Callbacks may add or remove recognizers, so a copy is walked.
            foreach (WRecognizer recognizer in _RecognizerList.ToArray())
            {
                if (_RecognizerList.Contains(recognizer)) recognizer.Process(touches);
            }
        }

        #endregion
    }

    /// <summary>
    /// One finger of a gesture, in screen pixels.
    /// </summary>
    public class WInputData
    {
        public int fingerId;
        public Vector2 startPos;
        public Vector2 pos;
        public float startTime;
        public float endTime;
        public int tapCount;
        public bool canceled;
        /// <summary>
        /// What the finger points at, for a tap recognizer with a camera set.
        /// </summary>
        public RaycastHit hit;
        internal int frame;
    }

    public class WGestureData
    {
        /// <summary>
        /// Fingers by slot 0..fingerCount-1 in the order they touched; null for an empty slot.
        /// </summary>
        public Dictionary<int, WInputData> inputDataDic = new Dictionary<int, WInputData>();
    }

    public class WSwipeData : WGestureData
    {
        public WInputController.Direction4Enum direction4 = WInputController.Direction4Enum.NONE;
    }

    public class WDragData : WGestureData
    {
        /// <summary>
        /// Set on the one call made after the last finger lifts.
        /// </summary>
        public bool inputEnd;
    }

    public class WTapUpData : WGestureData
    {
    }

    /// <summary>
    /// Follows up to fingerCount fingers from this frame's touches. A gesture runs from the first
    /// finger down until every finger is up again. Register's uiBlock is the switch for touches
    /// over the UI; touches are not raycast against the UI here, so every touch counts.
    /// </summary>
    public abstract class WRecognizer
    {
        #region Protected Property

        /// <summary>
        /// Fingers down now, by slot; null where no finger is down.
        /// </summary>
        protected WInputData[] _down;
        /// <summary>
        /// Every finger of the current gesture, by slot, kept after it lifts.
        /// </summary>
        protected WInputData[] _gesture;
        /// <summary>
        /// More fingers touched in the current gesture than the recognizer follows.
        /// </summary>
        protected bool _tooManyFingers;

        #endregion
        #region Protected Method

        protected void Init(int fingerCount)
        {
            _down = new WInputData[fingerCount];
            _gesture = new WInputData[fingerCount];
            WInputController.AddRecognizer(this);
        }

        protected void Fill(WGestureData data, WInputData[] fingers)
        {
            for (int i = 0; i < fingers.Length; i++) data.inputDataDic[i] = fingers[i];
        }

        /// <summary>
        /// Called every frame after the fingers are updated.
        /// </summary>
        protected virtual void OnFrame(bool anyDown)
        {
        }

        /// <summary>
        /// Called on the frame the last finger of a gesture lifts.
        /// </summary>
        protected virtual void OnGestureEnd()
        {
        }

        #endregion
        #region Internal Method

        internal void Process(Touch[] touches)
        {
            bool hadDown = Array.Exists(_down, d => d != null);
            foreach (Touch touch in touches)
            {
                int slot = Array.FindIndex(_down, d => d != null && d.fingerId == touch.fingerId);
                if (slot < 0)
                {
                    if (touch.phase != TouchPhase.Began) continue;
                    // The first finger down starts a new gesture.
                    if (!Array.Exists(_down, d => d != null))
                    {
                        Array.Clear(_gesture, 0, _gesture.Length);
                        _tooManyFingers = false;
                    }
                    slot = Array.IndexOf(_down, null);
                    if (slot < 0)
                    {
                        _tooManyFingers = true;
                        continue;
                    }
                    _down[slot] = _gesture[slot] = new WInputData { fingerId = touch.fingerId, startPos = touch.position, startTime = Time.unscaledTime };
                }
                WInputData data = _down[slot];
                data.pos = touch.position;
                data.endTime = Time.unscaledTime;
                data.tapCount = touch.tapCount;
                data.frame = Time.frameCount;
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    data.canceled = touch.phase == TouchPhase.Canceled;
                    _down[slot] = null;
                }
            }
            // A finger gone from the touches without an Ended phase counts as lifted.
            for (int i = 0; i < _down.Length; i++)
            {
                if (_down[i] != null && _down[i].frame != Time.frameCount) _down[i] = null;
            }
            bool anyDown = Array.Exists(_down, d => d != null);
            OnFrame(anyDown);
            if (hadDown && !anyDown) OnGestureEnd();
        }

        #endregion
    }

    /// <summary>
    /// One-finger swipe: the direction of the longer axis of the finger's travel from down to up.
    /// </summary>
    public class WSwipeRecognizer<T> : WRecognizer where T : WSwipeData, new()
    {
        /// <summary>
        /// Shorter moves are not swipes.
        /// </summary>
        private const float _MinDistance = 50f;

        private Action<T> _callback;
        private T _data = new T();

        public static WSwipeRecognizer<T> Register(Action<T> callback, bool uiBlock = true)
        {
            WSwipeRecognizer<T> recognizer = new WSwipeRecognizer<T>();
            recognizer._callback = callback;
            recognizer.Init(1);
            return recognizer;
        }

        protected override void OnGestureEnd()
        {
            WInputData finger = _gesture[0];
            Vector2 move = finger.pos - finger.startPos;
            if (_tooManyFingers || finger.canceled || move.magnitude <= _MinDistance) return;
            if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
                _data.direction4 = move.x > 0 ? WInputController.Direction4Enum.RIGHT : WInputController.Direction4Enum.LEFT;
            else
                _data.direction4 = move.y > 0 ? WInputController.Direction4Enum.UP : WInputController.Direction4Enum.DOWN;
            Fill(_data, _gesture);
            _callback(_data);
        }
    }

    /// <summary>
    /// Calls back every frame while any of its fingers is down, then once more with inputEnd set
    /// when they have all lifted.
    /// </summary>
    public class WDragRecognizer<T> : WRecognizer where T : WDragData, new()
    {
        private Action<T> _callback;
        private T _data = new T();
        private bool _dragFlag;

        public static WDragRecognizer<T> Register(Action<T> callback, int fingerCount, bool uiBlock = true)
        {
            WDragRecognizer<T> recognizer = new WDragRecognizer<T>();
            recognizer._callback = callback;
            recognizer.Init(fingerCount);
            return recognizer;
        }

        protected override void OnFrame(bool anyDown)
        {
            if (!anyDown && !_dragFlag) return;
            _dragFlag = anyDown;
            _data.inputEnd = !anyDown;
            Fill(_data, _down);
            _callback(_data);
        }
    }

    /// <summary>
    /// Calls back when fingerCount fingers have touched and lifted without moving. lifeTime is
    /// the longest a finger may stay down (0: no limit), minDuration the shortest, and tapCount
    /// the taps in a row the device must count (2 for a double tap).
    /// </summary>
    public class WTapUpRecognizer<T> : WRecognizer where T : WTapUpData, new()
    {
        private Action<T> _callback;
        private T _data = new T();
        private float _lifeTime;
        private float _minDuration;
        private int _tapCount;
        private Camera _camera;

        public static WTapUpRecognizer<T> Register(Action<T> callback, int fingerCount = 1, float lifeTime = 0, float minDuration = 0, int tapCount = 1)
        {
            WTapUpRecognizer<T> recognizer = new WTapUpRecognizer<T>();
            recognizer._callback = callback;
            recognizer._lifeTime = lifeTime;
            recognizer._minDuration = minDuration;
            recognizer._tapCount = tapCount;
            recognizer.Init(fingerCount);
            return recognizer;
        }

        /// <summary>
        /// With a camera set, each finger's hit is what a ray through it from that camera meets.
        /// </summary>
        public void SetCamera(Camera camera)
        {
            _camera = camera;
        }

        protected override void OnGestureEnd()
        {
            if (_tooManyFingers) return;
            foreach (WInputData finger in _gesture)
            {
                float duration = finger == null ? 0 : finger.endTime - finger.startTime;
                if (finger == null || finger.canceled || !WInputController.IsStay(finger.startPos, finger.pos)
                    || (_lifeTime > 0 && duration > _lifeTime) || duration < _minDuration
                    || Mathf.Max(finger.tapCount, 1) < _tapCount)
                    return;
                finger.hit = default(RaycastHit);
                if (_camera != null) Physics.Raycast(_camera.ScreenPointToRay(finger.pos), out finger.hit);
            }
            Fill(_data, _gesture);
            _callback(_data);
        }
    }

    /// <summary>
    /// The on-screen stick. No scene here places one, so only what InputManager listens to is
    /// kept: StickAction(posType, pos) with pos within -1..1, zero on release.
    /// </summary>
    public class WTouchStick
    {
        /// <summary>
        /// Where the stick sits: fixed on the screen, or where the finger first lands.
        /// </summary>
        public enum posTypeEnum
        {
            Fixed,
            Follow
        }

        public static event Action<posTypeEnum, Vector2> StickAction;
    }
}
