using System;
using DG.Tweening;
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace Weltavex {
    /// <summary>
    /// Bends the world per theme: tweens the curve on a theme change, or sets it at once.
    /// </summary>
    public class CurveManager : MonoBehaviour {
        [Serializable]
        public class CurveCFG {
            public GameManager.ThemeEnum theme;
            public Vector3 bendSize;
        }

        public CurvedWorld_Controller controller;
        public CurveCFG[] CFGArr;
        public float duration = 1f;

        public static CurveManager Instance;

        Tween _tween;

        public void ChangeImmediately() {
            _tween.Kill();
            controller.bendSize = GetBend(RenderManager.CurrTheme);
        }

        /// <summary>
        /// A theme without a config keeps the current bend.
        /// </summary>
        Vector3 GetBend(GameManager.ThemeEnum theme) {
            for (int i = 0; i < CFGArr.Length; i++) {
                if (CFGArr[i].theme == theme)
                    return CFGArr[i].bendSize;
            }
            return controller.bendSize;
        }

        void ThemeChangeHandler(GameManager.ThemeEnum theme) {
            Vector3 from = controller.bendSize;
            Vector3 to = GetBend(theme);
            _tween.Kill();
            _tween = DOTween.To(() => 0f, t => controller.bendSize = Vector3.Lerp(from, to, t), 1f, duration);
        }

        void Awake() {
            Instance = this;
            RenderManager.ThemeChange += ThemeChangeHandler;
        }
    }
}
