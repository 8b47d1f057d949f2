using System;
using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Data handed to a timer's callback.
    /// </summary>
    public class WSimpleBundle
    {
        public object extra;
    }

    /// <summary>
    /// Delayed and repeated callbacks. Needs no object in the scene: the first AddTimer creates a
    /// hidden driver object that lives across scene loads and ticks every timer each frame.
    /// </summary>
    public class WTimerManager : MonoBehaviour
    {
        public class Timer
        {
            private float _delay;
            private Action<WSimpleBundle> _callback;
            private object _owner;
            private bool _ignoreTimeScale;
            private int _repeat;
            private WSimpleBundle _bundle;
            private float _elapsed;
            private bool _stopped;

            internal Timer(float delay, Action<WSimpleBundle> callback, object owner, bool ignoreTimeScale, int repeat, WSimpleBundle bundle)
            {
                _delay = delay;
                _callback = callback;
                _owner = owner;
                _ignoreTimeScale = ignoreTimeScale;
                _repeat = repeat;
                _bundle = bundle;
            }

            internal void Stop()
            {
                _stopped = true;
            }

            /// <summary>
            /// Advances one frame and fires once per delay passed, so a delay shorter than a frame
            /// fires several times in it. Returns true once the timer is done.
            /// </summary>
            internal bool Tick()
            {
                _elapsed += _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                while (!_stopped && _repeat > 0 && _elapsed >= _delay)
                {
                    // A timer whose owner was destroyed is dropped without firing.
                    if (_owner is UnityEngine.Object o && o == null) return true;
                    _elapsed -= _delay;
                    _repeat--;
                    _callback(_bundle);
                }
                return _stopped || _repeat <= 0;
            }
        }

        #region Private Property

        private static WTimerManager _Instance;
        private static List<Timer> _TimerList = new List<Timer>();

        #endregion
        #region Public Method

        /// <summary>
        /// Calls callback after delay seconds, repeat times in all (one delay apart). With
        /// ignoreTimeScale the timer runs on unscaled time, so it still fires while the game is
        /// paused (timeScale 0).
        /// </summary>
        public static Timer AddTimer(float delay, Action<WSimpleBundle> callback, object owner = null, bool ignoreTimeScale = false, int repeat = 1, WSimpleBundle bundle = null, object extra = null)
        {
            if (_Instance == null)
            {
                GameObject go = new GameObject("WTimerManager");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<WTimerManager>();
            }
            if (bundle == null) bundle = new WSimpleBundle();
            if (extra != null) bundle.extra = extra;
            Timer timer = new Timer(delay, callback, owner, ignoreTimeScale, repeat, bundle);
            _TimerList.Add(timer);
            return timer;
        }

        /// <summary>
        /// Stops the timer before it fires again and clears the caller's reference.
        /// </summary>
        public static void RemoveTimer(ref Timer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                _TimerList.Remove(timer);
                timer = null;
            }
        }

        #endregion
        #region Unity Lifecycle

        private void Update()
        {
            // Callbacks may add or remove timers, so a copy is walked.
            foreach (Timer timer in _TimerList.ToArray())
            {
                if (timer.Tick()) _TimerList.Remove(timer);
            }
        }

        #endregion
    }
}
