// Stand-in for DOTween (DG.Tweening), not on this machine: tweens run on the host's simulated frames.
// The engine calls DOTween.ManualUpdate once a frame; each tween waits its delay, captures its start
// value, then applies an eased value every frame until it completes (and is killed) or is killed.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBounce, OutBounce, InOutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>A delay, then `loops` loops (-1 = forever) of `duration` seconds each.</summary>
    public abstract class Tween
    {
        public object target;
        internal float delay, duration, elapsedDelay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, active = true, playing = true, started, complete, delayComplete;
        internal TweenCallback onComplete;
        private int _completedLoops;
        private float _position;

        /// <summary>Elapsed time, loops included and delay excluded. Setting it jumps there and applies the value.</summary>
        public float fullPosition {
            get { return _completedLoops * duration + _position; }
            set { Goto(value); }
        }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : loops * duration; } }

        /// <summary>Captures the start values.</summary>
        protected abstract void Startup();

        /// <summary>Applies the eased fraction t (plus the loop index for Incremental loops).</summary>
        protected abstract void Apply(float t);

        internal void Goto(float to) {
            if (!active) return;
            delayComplete = true;
            bool wasComplete = complete;
            if (to < 0) to = 0;
            if (to >= FullDuration) {
                complete = true;
                _completedLoops = loops - 1;
                _position = duration;
            } else {
                complete = false;
                _completedLoops = duration > 0 ? Math.Min((int)(to / duration), loops < 0 ? int.MaxValue : loops - 1) : 0;
                _position = to - _completedLoops * duration;
            }
            try {
                if (!started) {
                    started = true;
                    Startup();
                }
                float frac = duration > 0 ? _position / duration : 1;
                if (loopType == LoopType.Yoyo && (_completedLoops & 1) == 1) frac = 1 - frac;
                float e = DOTween.Evaluate(ease, frac);
                Apply(loopType == LoopType.Incremental ? _completedLoops + e : e);
            } catch (NullReferenceException) {
                // Like DOTween's safe mode: a tween whose getter/setter hits a missing object is killed.
                DoKill();
                return;
            }
            if (complete && !wasComplete && onComplete != null) onComplete();
        }

        internal void Update(float dt) {
            UnityEngine.Object o = target as UnityEngine.Object;
            if (o == null && target is UnityEngine.Object) {
                DoKill();
                return;
            }
            if (!playing) return;
            if (!delayComplete) {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            Goto(fullPosition + dt);
            if (complete) DoKill();
        }

        internal virtual void DoKill() {
            active = false;
            playing = false;
            DOTween.Remove(this);
        }
    }

    /// <summary>A tween of one value, through closures made by DOTween.To and the shortcuts.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        protected override void Startup() {
            if (startup != null) startup();
        }

        protected override void Apply(float t) {
            apply(t);
        }
    }

    /// <summary>Tweens played one after another (Append) with gaps (AppendInterval).</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t) {
            DOTween.Remove(t);
            _items.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.delay + t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval) {
            duration += interval;
            return this;
        }

        protected override void Startup() { }

        protected override void Apply(float t) {
            float time = t * duration;
            foreach (var item in _items) {
                float local = time - item.Key - item.Value.delay;
                if (local >= 0 || item.Value.started) item.Value.Goto(local);
            }
        }

        internal override void DoKill() {
            base.DoKill();
            foreach (var item in _items) item.Value.DoKill();
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _Tweens = new List<Tween>();

        internal static void Add(Tween t) {
            _Tweens.Add(t);
        }

        internal static void Remove(Tween t) {
            _Tweens.Remove(t);
        }

        /// <summary>Advances every active tween: by unscaledDeltaTime if SetUpdate(true), else by deltaTime.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) {
            // Every tween in the list is advanced here, by unscaled or scaled time as SetUpdate
            // chose; in DOTween, ManualUpdate advances only tweens set to UpdateType.Manual, and
            // the others run on DOTween's own update loop.
            foreach (Tween t in _Tweens.ToArray()) {
                if (!t.active) continue;
                // An error in one tween's callback does not stop the others (DOTween's safe mode).
                try {
                    t.Update(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                } catch (Exception e) {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }

        public static Tweener To(DOGetter<UnityEngine.Color> getter, DOSetter<UnityEngine.Color> setter, UnityEngine.Color endValue, float duration) {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }

        public static Sequence Sequence() {
            var s = new Sequence();
            Add(s);
            return s;
        }

        /// <summary>Kills the active tweens whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in _Tweens.ToArray()) {
                // Only a tween's target is matched here; DOTween's Kill also matches an id given
                // through SetId.
                if (t.active && ReferenceEquals(t.target, targetOrId)) {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target) {
            T start = default(T);
            var tw = new Tweener { duration = duration, target = target };
            tw.startup = () => start = getter();
            tw.apply = t => setter(lerp(start, endValue, t));
            Add(tw);
            return tw;
        }

        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(t * Math.PI) - 1);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t); // OutQuad, DOTween's default ease
            }
        }

        private static float OutBounce(float t) {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    /// <summary>Chain settings (DOTween's TweenSettingsExtensions) and control (TweenExtensions).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween {
            if (t != null && t.active) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween {
            if (t != null && t.active) t.playing = false;
            return t;
        }

        /// <summary>Kills the tween (completing it first if asked); does nothing on a null or dead tween.</summary>
        public static void Kill(this Tween t, bool complete = false) {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0) t.Goto(t.FullDuration);
            t.DoKill();
        }

        public static bool IsActive(this Tween t) {
            return t != null && t.active;
        }
    }
}
