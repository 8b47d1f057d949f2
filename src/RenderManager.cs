/*
 * Singleton MonoBehaviour that drives the scene's look. It picks random fog and background colors
 * from the enabled palette entries, tweens fog distances as the game status changes, shows the
 * background of the current theme, and turns particle groups on by theme or by music track. Static
 * settings (the enabled-color bitmask and the saturation and value ranges) are read from
 * PlayerPrefs in Awake and saved back by their setters. Awake must run before any static member is
 * used, because they all dereference Instance. A theme change picks the RenderCFG whose
 * fogColorScale and fog distances the later color, fog and Update steps read.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
namespace Weltavex
{
    public class RenderManager : MonoBehaviour
    {
        /// <summary>
        /// ThemeChangeHandler takes the first entry whose theme matches the current one. If none
        /// matches, _currCFG keeps its previous value, and it stays null before the first match.
        /// </summary>
        public RenderCFG[] CFGArr;
        public ParticleCFG[] particleCFGArr;
        public ThemeCFG[] backgroundArr;
        /// <summary>
        /// GetColorBySeed indexes this array by seed, and CurrColorArr stores colorType values.
        /// RefreshColorEnable also maps bit i to element i, so each element's position must equal
        /// its colorType value.
        /// </summary>
        [Header("顺序为赤橙黄绿青蓝紫白")]
        public ColorDefine[] colorDefineArr;

        /// <summary>
        /// Holds the colorType values of the enabled entries, rebuilt by RefreshColorEnable.
        /// GetNewColor reads element 0 without a check, so with ColorEnable at 0 the list is empty
        /// and that read throws.
        /// </summary>
        public static List<int> CurrColorArr { get; private set; }

        //沉浸模式深色调色法
        public float immersionValueH = 0.7f;
        /// <summary>
        /// Immersion colors become gray with a brightness drawn between immersionValueL and
        /// immersionValueH, here 0.5 to 0.7.
        /// </summary>
        public float immersionValueL = 0.5f;

        /// <summary>
        /// The static setters copy each new value here; Awake does not. These fields therefore keep
        /// their inspector values until a setter changes one.
        /// </summary>
        public float saturationHighForWatch;
        public float saturationLowForWatch;
        public float ValueHighForWatch;
        public float ValueLowForWatch;

        [System.Serializable]
        public class RenderCFG
        {
            public GameManager.ThemeEnum theme;
            public float normalFogStart;
            /// <summary>
            /// Multiplies the chosen color before it goes to fog and camera background. Unity's
            /// Color*float scales all four channels, so (0.8,0.4,0.2,1) becomes
            /// (0.6,0.3,0.15,0.75).
            /// </summary>
            public float fogColorScale = 0.75f;
            /// <summary>
            /// Update lerps the fog end from normalFogEnd at progress 0 to this value at progress
            /// 1. With the defaults, progress 0.5 gives 130.
            /// </summary>
            public float nearestFogEnd = 70f;
            public float normalFogEnd = 190f;
        }

        [System.Serializable]
        public class ParticleCFG
        {
            public ParticleSystem[] particleArr;
            /// <summary>
            /// Decides which handler can turn the group on: MusicChangeHandler matches the music
            /// array, ChangeParticleByTheme matches the theme array.
            /// </summary>
            public bool basedOnMusic;//是否基于配乐
            public GameManager.ThemeEnum[] theme;
            public AudioManager.MusicEnum[] music;
        }

        [System.Serializable]
        public class ThemeCFG
        {
            public Background background;
            public GameManager.ThemeEnum theme;
        }

        [System.Serializable]
        public class ColorDefine
        {
            public ColorTypeEnum colorType;
            /// <summary>
            /// A hue is taken between the two limit colors. saturationHighOffset raises only the
            /// upper saturation bound, and valueOffset shifts both value bounds.
            /// </summary>
            public Color limit1;
            public Color limit2;
            public float saturationHighOffset;
            public float valueOffset;
            /// <summary>
            /// RefreshColorEnable overwrites this from the ColorEnable bitmask, so any inspector
            /// setting is replaced.
            /// </summary>
            public bool enable;
        }

        public enum ColorTypeEnum
        {
            red = 0,
            orange = 1,
            yellow = 2,
            green = 3,
            cyan = 4,
            blue = 5,
            purple = 6,
            white = 7,
        }

        /// <summary>
        /// These are only the PlayerPrefs defaults that Awake uses when no setting is stored.
        /// </summary>
        public const float Saturation_High = 0.7f;
        public const float Saturation_Low = 0.2f;
        public const float Value_High = 0.9f;
        public const float Value_Low = 0.7f;

        private static int _ColorEnable;
        /// <summary>
        /// Bitmask in which bit i enables colorDefineArr[i]; the default 255 enables all eight, and
        /// 5 enables red and yellow. The setter rebuilds the lists and saves only when the value
        /// changes.
        /// </summary>
        public static int ColorEnable
        {
            get { return _ColorEnable; }
            set
            {
                if (value != _ColorEnable)
                {
                    _ColorEnable = value;
                    Instance.RefreshColorEnable();
                    PlayerPrefs.SetInt("ColorEnable", _ColorEnable);
                }
            }
        }

        private static float _SaturationHigh;
        /// <summary>
        /// Like the other range setters below, this saves only on change. GetColorBySeed reads the
        /// static value on its next call, so colors already shown are not affected.
        /// </summary>
        public static float SaturationHigh
        {
            get { return _SaturationHigh; }
            set
            {
                if (value != _SaturationHigh)
                {
                    _SaturationHigh = value;
                    Instance.saturationHighForWatch = value;
                    PlayerPrefs.SetFloat("SaturationHigh", _SaturationHigh);
                }
            }
        }

        private static float _SaturationLow;
        public static float SaturationLow
        {
            get { return _SaturationLow; }
            set
            {
                if (value != _SaturationLow)
                {
                    _SaturationLow = value;
                    Instance.saturationLowForWatch = value;
                    PlayerPrefs.SetFloat("SaturationLow", _SaturationLow);
                }
            }
        }

        private static GameManager.ThemeEnum _CurrTheme;
        public static GameManager.ThemeEnum CurrTheme { get { return _CurrTheme; } }

        private static float _ValueHigh;
        public static float ValueHigh
        {
            get { return _ValueHigh; }
            set
            {
                if (value != _ValueHigh)
                {
                    _ValueHigh = value;
                    Instance.ValueHighForWatch = value;
                    PlayerPrefs.SetFloat("ValueHigh", _ValueHigh);
                }
            }
        }

        private static float _ValueLow;
        public static float ValueLow
        {
            get { return _ValueLow; }
            set
            {
                if (value != _ValueLow)
                {
                    _ValueLow = value;
                    Instance.ValueLowForWatch = value;
                    PlayerPrefs.SetFloat("ValueLow", _ValueLow);
                }
            }
        }

        private BlurBehind _blurBehind;
        private FxPro _fxPro;

        /// <summary>
        /// Set by the private ChangeColor(bool). While it is true, GetNewColorFromAll and
        /// GetNewColorByCurrSeed return black.
        /// </summary>
        private bool _blackFlag;
        private Color _color;

        private RenderCFG _currCFG;
        private Tween _fogStartTween;
        private Tween _fogEndTween;

        /// <summary>
        /// Raised inside ChangeColor before CurrColor is updated, so a handler that reads CurrColor
        /// still sees the previous color.
        /// </summary>
        public static System.Action<Color, float> ColorChange;
        public static System.Action<GameManager.ThemeEnum> ThemeChange;

        public static RenderManager Instance;
        public static Color CurrColor;

        /// <summary>
        /// Remembers the theme that was active before Immersion, so ImmersionEndCB can restore it.
        /// </summary>
        private static GameManager.ThemeEnum _LastTheme;

        void Awake()
        {
            Instance = this;
            _fxPro = Camera.main.GetComponent<FxPro>();
            _blurBehind = Camera.main.GetComponent<BlurBehind>();

            GameManager.GameStatusChange += GameStatusChangeHandler;
            KQuality.QualityChangeEvent += QualityChangeHandler;
            AudioManager.MusicChange += MusicChangeHandler;

            _ColorEnable = PlayerPrefs.GetInt("ColorEnable", 255);
            // Because 0 is written just before the read, _CurrTheme always starts at enum value 0,
            // whatever ChangeTheme saved earlier.
            PlayerPrefs.SetInt("Theme", 0);
            _CurrTheme = (GameManager.ThemeEnum)PlayerPrefs.GetInt("Theme", 0);
            RefreshColorEnable();

            // The stored values go straight into the backing fields, so no setter runs: nothing is
            // saved again and the watch fields are not updated.
            _SaturationHigh = PlayerPrefs.GetFloat("SaturationHigh", Saturation_High);
            _SaturationLow = PlayerPrefs.GetFloat("SaturationLow", Saturation_Low);
            _ValueHigh = PlayerPrefs.GetFloat("ValueHigh", Value_High);
            _ValueLow = PlayerPrefs.GetFloat("ValueLow", Value_Low);
        }

        /// <summary>
        /// Index of the last chosen palette entry. GetNewColor avoids repeating it, and the bloom
        /// tint is built from it.
        /// </summary>
        private static int _ColorSeed;

        /// <summary>
        /// Keeps backgroundArr order. NextTheme and PrevTheme compare by enum value but step by
        /// list index, so the array should list themes in ascending order.
        /// </summary>
        private static List<GameManager.ThemeEnum> GetAvailableTheme() {
            List<GameManager.ThemeEnum> certainTheme = new List<GameManager.ThemeEnum>();
            for (int i = 0; i < Instance.backgroundArr.Length; i++) {
                if (Instance.backgroundArr[i].theme <= PiecesManager.LastUnlockedTheme && Instance.backgroundArr[i].theme < GameManager.ThemeEnum.Watch) {
                    certainTheme.Add(Instance.backgroundArr[i].theme);
                }
            }
            return certainTheme;
        }

        /// <summary>
        /// Null and EX are ignored. Immersion is never saved to PlayerPrefs. Even when the theme is
        /// unchanged, the event fires and the handler runs again, so colors are rolled anew.
        /// Subscribers run before _currCFG switches.
        /// </summary>
        public static void ChangeTheme(GameManager.ThemeEnum theme)
        {
            if (theme != GameManager.ThemeEnum.Null &&
                theme != GameManager.ThemeEnum.EX)
            {
                if (_CurrTheme != theme)
                {
                    if (theme == GameManager.ThemeEnum.Immersion)
                    {
                        // Captured only when entering Immersion from a different theme, so a
                        // repeated Immersion call keeps the original theme.
                        _LastTheme = _CurrTheme;
                    }
                    _CurrTheme = theme;
                    if (_CurrTheme != GameManager.ThemeEnum.Immersion)
                    {
                        PlayerPrefs.SetInt("Theme", (int)_CurrTheme);
                    }
                }
                if (ThemeChange != null)
                {
                    ThemeChange(_CurrTheme);
                }
                Instance.ThemeChangeHandler();
                for (int i = 0; i < Instance.backgroundArr.Length; i++)
                {
                    Instance.backgroundArr[i].background.SetBackgroundActive(Instance.backgroundArr[i].theme == _CurrTheme);
                }
            }
        } public static void NextTheme() {
            // Wraps around: with available themes [0,1,3] and current theme 3, the next is 0. If
            // the current theme is below the last but not in the list, IndexOf returns -1 and the
            // first entry is chosen.
            if (PiecesManager.LastUnlockedTheme != GameManager.ThemeEnum.Null) {
                var availableTheme = GetAvailableTheme();
                if (_CurrTheme < availableTheme[availableTheme.Count - 1]) {
                    var newTheme = availableTheme[availableTheme.IndexOf(_CurrTheme) + 1];
                    ChangeTheme(newTheme);
                } else {
                    ChangeTheme(availableTheme[0]);
                }
            }
        }

        /// <summary>
        /// Wraps the other way: at or below the first available theme it jumps to the last one.
        /// </summary>
        public static void PrevTheme() {
            if (PiecesManager.LastUnlockedTheme != GameManager.ThemeEnum.Null) {
                var availableTheme = GetAvailableTheme();
                if (_CurrTheme > availableTheme[0]) {
                    var newTheme = availableTheme[availableTheme.IndexOf(_CurrTheme) - 1];
                    ChangeTheme(newTheme);
                } else {
                    ChangeTheme(availableTheme[availableTheme.Count - 1]);
                }
            }
        }
            /// <summary>
            /// Picks from the whole palette and ignores the enable mask; it returns black while
            /// _blackFlag is set.
            /// </summary>
            public static Color GetNewColorFromAll()
        {
            if (Instance._blackFlag) {
                return Color.black;
            }
            else
            {
                int i = Random.Range(0, Instance.colorDefineArr.Length);
                return Instance.GetColorBySeed(i);
            }
        }
        /// <summary>
        /// In the editor the enabled list is rebuilt on every call. With two or more entries, the
        /// loop rerolls until the pick differs from _ColorSeed; with enabled {0,3} and last seed 0,
        /// it always picks 3. With a single entry, that entry is returned even if it repeats.
        /// </summary>
        public static void GetNewColor(out Color color, out int seed)
        {
            if (Application.isEditor)
            {
                Instance.RefreshColorEnable();
            }
            int colorSeed = CurrColorArr[0];
            if(CurrColorArr.Count > 1)
            {
                do
                {
                    int index = Random.Range(0, CurrColorArr.Count);
                    colorSeed = CurrColorArr[index];
                } while (colorSeed == _ColorSeed);
            }          
            seed = colorSeed;
            color = Instance.GetColorBySeed(seed);
        }

        /// <summary>
        /// Gives a new random shade of the same palette entry, because GetColorBySeed randomizes
        /// within that entry.
        /// </summary>
        public static Color GetNewColorByCurrSeed()
        {
            if (Instance._blackFlag) {
                return Color.black;
            }
            else
            {
                return Instance.GetColorBySeed(_ColorSeed);
            }
        }

        /// <summary>
        /// Setting saturation to 0 makes HSVToRGB return gray whatever the hue, so only the random
        /// brightness carries through.
        /// </summary>
        public static Color ImmersionColorCheck(Color color)
        {
            if(_CurrTheme == GameManager.ThemeEnum.Immersion)
            {
                color = Color.HSVToRGB(KUtils.RGBToHSV(color).x, 0, Random.Range(Instance.immersionValueL, Instance.immersionValueH));
            }
            return color;
        }

        /// <summary>
        /// The out argument writes _ColorSeed, and the overload then assigns the same value again.
        /// The transition lasts 1 second.
        /// </summary>
        public static void RechangeColor()
        {
            GetNewColor(out Color color, out _ColorSeed);
            RechangeColor(color, _ColorSeed);
        }
        /// <summary>
        /// The duration is fixed at 1, and _blackFlag is left as it is.
        /// </summary>
        public static void RechangeColor(Color color, int seed)
        {
            _ColorSeed = seed;
            Instance.ChangeColor(ImmersionColorCheck(color), seed, 1);
        }

        /// <summary>
        /// The black path keeps _ColorSeed. _blackFlag is set after the pick, so it only affects
        /// later calls to the static getters.
        /// </summary>
        private void ChangeColor(bool black = false, float duration = 0)
        {
            if (black)
            {
                _color = Color.black;
            }
            else
            {
                GetNewColor(out _color, out _ColorSeed);
            }
            _blackFlag = black;
            ChangeColor(ImmersionColorCheck(_color), _ColorSeed, duration);
        }

        /// <summary>
        /// The bloom tint is rebuilt from _ColorSeed, not from the seed argument, so it is a
        /// separate random shade of the entry. Callers must set _ColorSeed first.
        /// </summary>
        private void ChangeColor(Color color, int seed, float duration = 0)
        {
            if (color != Color.black)
            {
                var tint = GetColorBySeed(_ColorSeed);
                _fxPro.BloomParams.BloomTint = ImmersionColorCheck(tint);
                _fxPro.Init();
            }
            // The timed path reads _currCFG even for black, so a theme config must already be
            // chosen. These tweens are not stored, unlike the fog tweens.
            if (duration > 0)
            {
                DOTween.To(() => RenderSettings.fogColor, x => RenderSettings.fogColor = x, color * _currCFG.fogColorScale, duration).SetEase(Ease.Linear);
                DOTween.To(() => Camera.main.backgroundColor, x => Camera.main.backgroundColor = x, color * _currCFG.fogColorScale, duration).SetEase(Ease.Linear);
            }
            else
            {
                if (color == Color.black)
                {
                    RenderSettings.fogColor = color;
                    Camera.main.backgroundColor = color;
                }
                else
                {
                    RenderSettings.fogColor = color * _currCFG.fogColorScale;
                    Camera.main.backgroundColor = color * _currCFG.fogColorScale;
                }
            }

            if (ColorChange != null)
            {
                ColorChange(color, duration);
            }
            // Particles are recolored only for non-black colors, so during a black phase they keep
            // their last color.
            CurrColor = color;
            if(color != Color.black)
            {
                ChangeParticleColor(color);
            }
        }

        /// <summary>
        /// Worked example with defaults and offsets 0.1 and -0.1: saturation spans 0.2 to 0.8, and
        /// value spans 0.6 to 0.8. White keeps the saturation of its lerped limit color.
        /// </summary>
        private Color GetColorBySeed(int seed)
        {
            ColorDefine colorDefine = colorDefineArr[seed];
            // 分别获得色板两个边界的颜色
            Color targetColor = Color.Lerp(colorDefine.limit1, colorDefine.limit2, Random.Range(0, 1f));
            Vector3 hsv = KUtils.RGBToHSV(targetColor);
            if (seed != (int)ColorTypeEnum.white)
            {
                hsv.y = Mathf.Lerp(SaturationLow, SaturationHigh + colorDefine.saturationHighOffset, Random.Range(0, 1f));
            }

            hsv.z = Mathf.Lerp(ValueLow + colorDefine.valueOffset, ValueHigh + colorDefine.valueOffset, Random.Range(0, 1f));
            // 返回一个随机的颜色
            targetColor = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
            return targetColor;
        }

        /// <summary>
        /// Killing the earlier tweens stops two tweens from writing the same fog setting.
        /// SetUpdate(true) makes them ignore Time.timeScale.
        /// </summary>
        private void ChangeFog(float fogStart, float fogEnd, float duration, Ease ease = Ease.OutQuad)
        {
            _fogStartTween.Kill();
            _fogEndTween.Kill();

            _fogStartTween = DOTween.To(() => RenderSettings.fogStartDistance, x => RenderSettings.fogStartDistance = x, fogStart, duration).SetUpdate(true).SetEase(ease);
            _fogEndTween = DOTween.To(() => RenderSettings.fogEndDistance, x => RenderSettings.fogEndDistance = x, fogEnd, duration).SetUpdate(true).SetEase(ease);
        }

        /// <summary>
        /// Idle needs _currCFG to be set already, since ChangeColor and ChangeFog read it.
        /// </summary>
        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    if (KQuality.Quality == KQuality.QualityEnum.High)
                    {
                        _blurBehind.enabled = true;
                    }
                    ChangeColor(false, 1.2f);
                    ChangeFog(_currCFG.normalFogStart, _currCFG.normalFogEnd, GameManager.Instance.startDuration);
                    ChangeParticleByTheme();
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    _blurBehind.enabled = false;
                    break;
                case GameManager.GameStatusEnum.Ending:
                    // The fog collapses to 0–0.1 with InCubic over endDuration.
                    ChangeFog(0, 0.1f, GameManager.Instance.endDuration, Ease.InCubic);
                    if(GameManager.CurrGameType == GameManager.GameTypeEnum.Immersion)
                    {
                        // Fires 0.1 s before the fog tween ends and returns to the theme saved in
                        // _LastTheme.
                        WTimerManager.AddTimer(GameManager.Instance.endDuration - 0.1f, ImmersionEndCB, this, true, 1, null, null);
                    }
                    break;
            }
        }

        private void ImmersionEndCB(WSimpleBundle bundle)
        {
            ChangeTheme(_LastTheme);
        }

        /// <summary>
        /// All particle objects start inactive, which matches the empty _lastParticleList that
        /// ChangeParticle compares against.
        /// </summary>
        private void Start()
        {
            ChangeFog(0, 0.1f, 0);
            ChangeColor(true);
            for(int i = 0; i < particleCFGArr.Length; i++)
            {
                for(int j = 0; j < particleCFGArr[i].particleArr.Length; j++)
                {
                    particleCFGArr[i].particleArr[j].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// During Gaming this writes the fog end every frame, overriding any fog end tween that is
        /// still running.
        /// </summary>
        void Update()
        {
            if (_currCFG != null)
            {
                if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
                {
                    RenderSettings.fogEndDistance = Mathf.Lerp(_currCFG.normalFogEnd, _currCFG.nearestFogEnd, GameManager.Progress);
                }
            }
        }

        /// <summary>
        /// Only groups whose membership changes are toggled, so groups that stay listed are not
        /// restarted. Theme lists hold only non-music groups and music lists only music groups, so
        /// each call turns off the active groups of the other kind.
        /// </summary>
        private List<int> _lastParticleList = new List<int>();
        private void ChangeParticle(List<int> list)
        {
            for(int i = 0; i < _lastParticleList.Count; i++)
            {
                int index = _lastParticleList[i];
                if (!list.Contains(index))
                {
                    for (int j = 0; j < particleCFGArr[index].particleArr.Length; j++)
                    {
                        particleCFGArr[index].particleArr[j].gameObject.SetActive(false);
                    }
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                int index = list[i];
                if (!_lastParticleList.Contains(index))
                {
                    for (int j = 0; j < particleCFGArr[index].particleArr.Length; j++)
                    {
                        particleCFGArr[index].particleArr[j].gameObject.SetActive(true);
                    }
                }
            }
            // Stores the caller's list itself. Both callers build a fresh list each time.
            _lastParticleList = list;
        }

        private void ChangeParticleByTheme()
        {
            List<int> particleList = new List<int>();
            for (int i = 0; i < particleCFGArr.Length; i++)
            {
                if (!particleCFGArr[i].basedOnMusic)
                {
                    for (int j = 0; j < particleCFGArr[i].theme.Length; j++)
                    {
                        if (particleCFGArr[i].theme[j] == _CurrTheme)
                        {
                            particleList.Add(i);
                        }
                    }
                }
            }
            ChangeParticle(particleList);
        }

        /// <summary>
        /// Recolors every group, inactive ones included, so they show the current color once turned
        /// on.
        /// </summary>
        private void ChangeParticleColor(Color color)
        {
            for (int i = 0; i < particleCFGArr.Length; i++)
            {
                for (int j = 0; j < particleCFGArr[i].particleArr.Length; j++)
                {
                    var mainModule = particleCFGArr[i].particleArr[j].main;
                    mainModule.startColor = color;
                }
            }
        }

        private void MusicChangeHandler(AudioManager.MusicEnum music)
        {
            List<int> particleList = new List<int>();
            for (int i = 0; i < particleCFGArr.Length; i++)
            {
                if (particleCFGArr[i].basedOnMusic)
                {
                    for (int j = 0; j < particleCFGArr[i].music.Length; j++)
                    {
                        if (particleCFGArr[i].music[j] == music)
                        {
                            particleList.Add(i);
                        }
                    }
                }
            }
            ChangeParticle(particleList);
        }

        /// <summary>
        /// Only High enables the effects. The Idle case also re-enables blur only at High.
        /// </summary>
        private void QualityChangeHandler(KQuality.QualityEnum quality)
        {
            if (quality == KQuality.QualityEnum.High)
            {
                _fxPro.enabled = true;
                _blurBehind.enabled = true;
            }
            else
            {
                _fxPro.enabled = false;
                _blurBehind.enabled = false;
            }
        }

        /// <summary>
        /// Going to black instantly and then fading over 0.8 s makes each theme change start from
        /// black; _blackFlag ends false.
        /// </summary>
        private void ThemeChangeHandler()
        {
            for (int i = 0; i < CFGArr.Length; i++)
            {
                if (CFGArr[i].theme == _CurrTheme)
                {
                    _currCFG = CFGArr[i];
                    break;
                }
            }

            ChangeColor(true);
            ChangeColor(false, 0.8f);
            ChangeParticleByTheme();
        }

        /// <summary>
        /// Example: 129 (bits 0 and 7) enables red and white. Pow gives 2^i as a float, and it is
        /// cast back to int.
        /// </summary>
        private void RefreshColorEnable()
        {
            for (int i = 0; i < colorDefineArr.Length; i++)
            {
                int match = (int)Mathf.Pow(2, i);
                colorDefineArr[i].enable = ((ColorEnable & match) == match);
            }
            CurrColorArr = new List<int>();
            for(int i = 0; i < colorDefineArr.Length; i++)
            {
                if (colorDefineArr[i].enable)
                {
                    CurrColorArr.Add((int)colorDefineArr[i].colorType);
                }
            }
        }
    }
}
