// Stand-in for DOTween's shortcut extensions (DG.Tweening, incl. its UI module), not on this machine:
// each shortcut is a DOTween.To on one property, with the object it was called on as the target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Helpers

        private static Tweener F(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target) {
            return DOTween.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        private static Tweener V3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target) {
            return DOTween.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        private static Tweener C(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target) {
            return DOTween.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        #endregion

        #region Fade / Color

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
            return F(() => target.alpha, x => target.alpha = x, endValue, duration, target);
        }

        /// <summary>Image and Text: tweens only the alpha of the colour.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            return F(() => target.color.a, x => {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
            return C(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration) {
            return C(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration) {
            return C(() => target.color, x => target.color = x, endValue, duration, target);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) {
            return C(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration, target);
        }

        #endregion

        #region Transform

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return V3(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
            return V3(() => target.localPosition, x => target.localPosition = x, endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) {
            return F(() => target.localPosition.x, x => {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) {
            return F(() => target.localPosition.z, z => {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, p.y, z);
            }, endValue, duration, target);
        }

        /// <summary>
        /// Tweens localEulerAngles. Fast takes the short way round on each axis (never beyond 180°),
        /// FastBeyond360 goes straight to the end angles, the Add modes add endValue to the start.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            Vector3 start = Vector3.zero, change = Vector3.zero;
            var tw = new Tweener { duration = duration, target = target };
            tw.startup = () => {
                start = target.localEulerAngles;
                // Both Add modes here add endValue to localEulerAngles; in DOTween they turn the
                // rotation by endValue about the world axes or the local axes instead of summing
                // Euler angles.
                if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) {
                    change = endValue;
                } else {
                    change = endValue - start;
                    if (mode == RotateMode.Fast) change = new Vector3(Short(change.x), Short(change.y), Short(change.z));
                }
            };
            tw.apply = t => target.localEulerAngles = start + change * t;
            DOTween.Add(tw);
            return tw;
        }

        private static float Short(float angle) {
            angle %= 360;
            if (angle > 180) angle -= 360;
            else if (angle < -180) angle += 360;
            return angle;
        }

        /// <summary>
        /// Shakes localPosition in the XY plane: vibrato * duration random points, each turned about
        /// 180° (± randomness) from the last, shrinking to nothing with fadeOut; it ends where it began.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) {
            int n = System.Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = Random.Range(0f, 360f);
            for (int i = 1; i < n; i++) {
                if (i > 1) angle = angle - 180 + Random.Range(-randomness, randomness);
                float len = fadeOut ? strength * (n - i) / n : strength;
                double rad = angle * System.Math.PI / 180;
                points[i] = new Vector3((float)System.Math.Cos(rad) * len, (float)System.Math.Sin(rad) * len, 0);
            }
            Vector3 start = Vector3.zero;
            var tw = new Tweener { duration = duration, target = target, ease = Ease.Linear };
            tw.startup = () => start = target.localPosition;
            tw.apply = t => {
                float s = System.Math.Min(System.Math.Max(t, 0), 1) * n;
                int i = System.Math.Min((int)s, n - 1);
                Vector3 p = start + points[i] + (points[i + 1] - points[i]) * (s - i);
                if (snapping) p = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), (float)System.Math.Round(p.z));
                target.localPosition = p;
            };
            DOTween.Add(tw);
            return tw;
        }

        #endregion

        #region RectTransform

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) {
            return F(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) {
            return F(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) {
            return DOTween.Make(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        #endregion

        #region Kill

        /// <summary>Kills the tweens whose target is this component (e.g. a Transform, CanvasGroup, Image).</summary>
        public static int DOKill(this Component target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }

        #endregion
    }
}
