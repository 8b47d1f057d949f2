/*
 * Plays the splash fades, then loads the Fly scene. When KPlatformNew.ObbDownloadFlag is set, it
 * first polls once a second until ObbExistCheck passes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Weltavex
{
    public class SplashWidget : MonoBehaviour
    {
        public float showDuration = 2;
        public float fadeDuration = 1;
        public ShaderVariantCollection shaderCollection;
        public CanvasGroup childCG;
        public CanvasGroup bbText;
        private CanvasGroup _cg;

        public void Open()
        {
            _cg.alpha = 1;

            // With the default showDuration of 2, the child group fades in over 0 to 1 s and the
            // tween below fades it out over 1 to 2 s. For codes other than zh-CN, the whole panel
            // then fades out over 2 to 3 s.
            childCG.DOFade(1, 1f).OnComplete(() =>
            {
                if (I2.Loc.LocalizationManager.CurrentLanguageCode != "zh-CN")
                    _cg.DOFade(0, fadeDuration).SetDelay(showDuration - 1);
            });
            childCG.DOFade(0, 1f).SetDelay(showDuration - 1);

            // The load check starts at showDuration + 1, which is 3 s by default.
            WTimerManager.AddTimer(showDuration + 1f, sb => { CheckObb(); }, this);

            if (I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN")
            {
                // zh-CN instead shows bbText from showDuration to showDuration + 1, holds it a
                // second, then fades it out.
                bbText.DOFade(1, 1f).SetDelay(showDuration).OnComplete(() =>
                {
                    bbText.DOFade(0, 1f).SetDelay(1);
                });
            }
        }

        private void CheckObb()
        {
            if (KPlatformNew.ObbDownloadFlag)
            {
                WTimerManager.AddTimer(1, CheckObbCB, this);
            }
            else
            {
                KLog.Log("Load directly");
                Load();
            }
        }

        private void CheckObbCB(WSimpleBundle bundle)
        {
            if (KPlatformNew.ObbExistCheck())
            {
                Load();
            }
            else
            {
                // Retries every second, with no limit, until the check passes.
                WTimerManager.AddTimer(1, CheckObbCB, this);
            }
        }

        private void Load()
        {
            shaderCollection.WarmUp();
            SceneManager.LoadSceneAsync("Fly");
        }

        private void Awake()
        {
            Application.targetFrameRate = 30;
            _cg = GetComponent<CanvasGroup>();
        }


        private void Start()
        {
            Open();
        }
    }
}
