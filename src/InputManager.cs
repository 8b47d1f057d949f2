/*
 * Turns player input into the static InputData vector that other code reads. Off mobile it uses
 * keyboard axes. On mobile it uses the gyroscope or accelerometer in Gyro mode, two-finger drags
 * in Touch mode, and an on-screen stick in Stick mode. Awake loads the settings from PlayerPrefs,
 * and each setter writes back only when its value changes. Init converts screen height or dpi into
 * vertical touch ranges for a phone or a pad layout. At the start of each round the status handler
 * clears input, records the reference attitude and turns the 0..1 Sensitivity into the multiplier
 * used by every mode. Update also quits on a double press of Escape.
 */
using Weltavex;
using UnityEngine;
using I2.Loc;

namespace Weltavex
{
    public class InputManager : MonoBehaviour
    {
        //Touch

        public float padYBottomIgnore = 1f;

        /// <summary>
        /// Measured in centimetres and converted with dpi / 2.54. padYBottomIgnore uses the same
        /// unit.
        /// </summary>
        public float padYHalfRange = 2.5f;

        public float targetFactor = 0.1f;

        //Touch

        public float phoneYHalfRange = 0.7f;

        /// <summary>
        /// The two touches must be more than this fraction of the screen width apart horizontally
        /// before a drag updates InputData.
        /// </summary>
        public float xMinDistance = 0.5f;
        public float sensitivityMinRange = 0.7f;
        public float sensitivityMaxRange = 1.5f;
        public float defaultSensitivity = 1.2f;

        /// <summary>
        /// Start sets the parent to the device attitude at round start and the child to the current
        /// attitude every frame. The child's local angles are therefore the tilt since the round
        /// began.
        /// </summary>
        private Transform _inputChild;
        private Transform _inputParent;
        private static inputTypeEnum _InputType;
        private static bool _PadFlag;
        private static float _PadYHalf;
        private static float _PadYHalfFactor;

        private static float _PadYMiddle;
        private static float _PhoneYHalf;
        private static float _PhoneYHalfFactor;
        private static float _PhoneYMiddle;
        private static bool _YInverse;

        private float _y0, _y1;

        //Touch（YXRightDown）

        public static Vector2 InputData;
        private static float _EscapeTS;
        private static float _Sensitivity;
        /// <summary>
        /// Assigned only when a round starts, so a Sensitivity change takes effect in the next
        /// round. Until the first round it is 0, which makes keyboard input 0.
        /// </summary>
        private static float _SensitivityFactor;
        private static bool _SecureTouchFlag;
        private static float _TempX;
        private static float _TempY;
        private static float _TempY0, _TempY1;
        private Vector2 _tempPos0, _tempPos1;

        private Vector3 _tempV3;
        private float _startAccY;

        private void DragTwoCB(WDragData data)
        {
            // Touch drags are ignored outside Touch mode and while the touch guide is showing.
            if (_InputType == inputTypeEnum.Touch && !GameManager.ShowTouchGuide && data != null)
            {
                if (data.inputEnd)
                {
                    InputData = Vector2.zero;
                }
                else
                {
                    if (data.inputDataDic != null && data.inputDataDic[0] != null && data.inputDataDic[1] != null)
                    {
                        _tempPos0.x = data.inputDataDic[0].pos.x;
                        _tempPos1.x = data.inputDataDic[1].pos.x;
                        if (_SecureTouchFlag)
                        {
                            // In secure mode the y offset is measured from the YHalf value.
                            // Otherwise it is measured from where each finger first touched.
                            _tempPos0.y = data.inputDataDic[0].pos.y - YHalf;
                            _tempPos1.y = data.inputDataDic[1].pos.y - YHalf;
                        }
                        else
                        {
                            _tempPos0.y = data.inputDataDic[0].pos.y - data.inputDataDic[0].startPos.y;
                            _tempPos1.y = data.inputDataDic[1].pos.y - data.inputDataDic[1].startPos.y;
                        }
                        // On a screen 1080 px wide with factor 0.5, the fingers must be more than
                        // 540 px apart. Otherwise InputData keeps its previous value.
                        if (Mathf.Abs(_tempPos0.x - _tempPos1.x) > Screen.width * xMinDistance)
                            InputData = TouchInputCalNoMid(_tempPos0, _tempPos1);
                    }
                }
            }
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Gaming:
                    if (_InputType == inputTypeEnum.Gyro)
                    {
                        // This captures the reference attitude for the gyro path. It also captures
                        // the accelerometer y baseline, held at -0.7 or above, for the fallback
                        // path.
                        _inputParent.rotation = Input.gyro.attitude;
                        _startAccY = Input.acceleration.y;
                        if (_startAccY < -0.7f)
                        {
                            _startAccY = -0.7f;
                        }
                    }
                    InputData = Vector2.zero;
                    _SensitivityFactor = Mathf.Lerp(sensitivityMinRange, sensitivityMaxRange, _Sensitivity);
                    break;
            }
        }

        private void Init()
        {
            _PhoneYHalf = Screen.height*phoneYHalfRange;
            // At 320 dpi, _PadYHalf is 2.5 × 320 / 2.54 ≈ 315 px. On a 1920 px screen, _PhoneYHalf
            // is 1344 px, so the pad layout is used. At dpi 0 the pad factor would be infinite,
            // but PadFlag stays false, so it is not read.
            _PadYHalf = padYHalfRange*Screen.dpi/2.54f;
            _PadFlag = Screen.dpi != 0 && _PadYHalf < _PhoneYHalf;
            _PhoneYHalfFactor = 1/_PhoneYHalf;
            _PadYHalfFactor = 1/_PadYHalf;
            _PhoneYMiddle = Screen.height*0.4f;
            // At 320 dpi the middle is 3.5 cm ≈ 441 px from the bottom. YBottom is therefore 441 −
            // 315 ≈ 126 px, which is padYBottomIgnore (1 cm) above the bottom edge.
            _PadYMiddle = Screen.dpi*(padYBottomIgnore + padYHalfRange)/2.54f;
            if (Application.isEditor)
            {
                _PadFlag = false;
            }
        }

        private void StickActionHandler(WTouchStick.posTypeEnum posType, Vector2 pos)
        {
            switch (_InputType)
            {
                case inputTypeEnum.Stick:
                    if (_YInverse)
                    {
                        pos.y = -pos.y;
                    }
                    // A zero vector, as on release, stops at once. Any other value eases 15% of
                    // the way toward the stick position per callback.
                    if (pos == Vector2.zero)
                    {
                        InputData = pos;
                    }
                    else
                    {
                        InputData = Vector2.Lerp(InputData, pos, 0.15f);
                    }
                    break;
            }
        }

        // Use this for initialization
        private void Awake()
        {
            Input.gyro.enabled = true;
            Input.gyro.updateInterval = 0.033f;
            // Defaults to Touch when no choice is stored.
            _InputType = (inputTypeEnum) PlayerPrefs.GetInt("InputType", (int) inputTypeEnum.Touch);
            _SecureTouchFlag = PlayerPrefs.GetInt("SecureTouchFlag", 1) == 1;
            _YInverse = PlayerPrefs.GetInt("YInverse", 0) == 1;
            // The default stores the normalised position of defaultSensitivity: (1.2 − 0.7) / (1.5
            // − 0.7) = 0.625. Lerp(0.7, 1.5, 0.625) then gives the factor 1.2 back.
            _Sensitivity = PlayerPrefs.GetFloat("Sensitivity",
                (defaultSensitivity - sensitivityMinRange)/(sensitivityMaxRange - sensitivityMinRange));
            Init();
        }

        private void Start()
        {
            GameManager.GameStatusChange += GameStatusChangeHandler;
            _inputParent = new GameObject().transform;
            _inputChild = new GameObject().transform;
            _inputChild.parent = _inputParent;

            WDragRecognizer<WDragData>.Register(DragTwoCB, 2, false);

            WTouchStick.StickAction += StickActionHandler;
        }

        // Update is called once per frame
        private void Update()
        {
            // Off mobile, the keyboard axes overwrite InputData every frame whatever input type is
            // chosen. They are not clamped, so they reach ±_SensitivityFactor.
            if (!Application.isMobilePlatform)
            {
                if (_YInverse)
                {
                    InputData.y = -Input.GetAxis("Vertical");
                }
                else
                {
                    InputData.y = Input.GetAxis("Vertical");
                }
                InputData.x = Input.GetAxis("Horizontal");
                InputData *= _SensitivityFactor;
            }
            else if (_InputType == inputTypeEnum.Gyro)
            {
                if (SystemInfo.supportsGyroscope)
                {
                    _inputChild.rotation = Input.gyro.attitude;

                    _tempV3 = _inputChild.localEulerAngles;
                    // Angles above 180 are mapped to negative values, so 350° becomes -10°. This
                    // keeps a small tilt in either direction small.
                    if (_tempV3.x > 180)
                    {
                        _tempV3.x = _tempV3.x - 360;
                    }
                    if (_tempV3.z > 180)
                    {
                        _tempV3.z = _tempV3.z - 360;
                    }
                    // With a factor of 1.2 each degree gives 0.036, so about 28° of tilt reaches
                    // full deflection after clamping.
                    _tempV3 *= 0.03f*_SensitivityFactor;
                    _tempV3.x = Mathf.Clamp(_tempV3.x, -1, 1);
                    _tempV3.z = Mathf.Clamp(_tempV3.z, -1, 1);
                    if (_YInverse)
                    {
                        InputData = new Vector2(-_tempV3.z, -_tempV3.x);
                    }
                    else
                    {
                        InputData = new Vector2(-_tempV3.z, _tempV3.x);
                    }
                }
                else
                {
                    // Without a gyroscope, the accelerometer is used. Horizontal input comes from
                    // acceleration x, and vertical input from the change in acceleration y since
                    // round start.
                    _tempV3.x = Input.acceleration.x*2.4f*_SensitivityFactor;
                    _tempV3.y = (_startAccY - Input.acceleration.y)*2.4f*_SensitivityFactor;
                    if (_YInverse)
                    {
                        _tempV3.y *= -1;
                    }
                    _tempV3.x = Mathf.Clamp(_tempV3.x, -1, 1);
                    _tempV3.y = Mathf.Clamp(_tempV3.y, -1, 1);
                    InputData = _tempV3;
                }
            }
            if (!IndicatorWidget.ShowFlag)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Real time is used so the double press still works while timeScale is 0. A
                    // second press within 1.5 s of the first logs out and quits.
                    if (Time.realtimeSinceStartup - _EscapeTS < 1.5f)
                    {
                        KPlatformNew.Logout();
                        Application.Quit();
                    }
                    else
                    {
                        KPlatformNew.Toast(ScriptLocalizationHelper.EscapeHint);
                        _EscapeTS = Time.realtimeSinceStartup;
                    }
                }
            }
        }

        public enum inputTypeEnum
        {
            Stick,
            Touch,
            Gyro
        }

        public static inputTypeEnum InputType
        {
            set
            {
                if (value != _InputType)
                {
                    _InputType = value;
                    PlayerPrefs.SetInt("InputType", (int) _InputType);
                }
            }
            get { return _InputType; }
        }

        public static bool SecureTouchFlag
        {
            set
            {
                if (value != _SecureTouchFlag)
                {
                    _SecureTouchFlag = value;
                    PlayerPrefs.SetInt("SecureTouchFlag", value ? 1 : 0);
                }
            }
            get { return _SecureTouchFlag; }
        }

        public static bool PadFlag
        {
            get { return _PadFlag; }
        }

        public static float Sensitivity
        {
            set
            {
                if (value != _Sensitivity)
                {
                    _Sensitivity = value;
                    PlayerPrefs.SetFloat("Sensitivity", _Sensitivity);
                }
            }
            get { return _Sensitivity; }
        }

        public static float YHalf
        {
            get { return _PadFlag ? _PadYHalf : _PhoneYHalf; }
        }

        public static bool YInverse
        {
            set
            {
                if (value != _YInverse)
                {
                    _YInverse = value;
                    PlayerPrefs.SetInt("YInverse", _YInverse ? 1 : 0);
                }
            }
            get { return _YInverse; }
        }

        public static float YMiddle
        {
            get { return _PadFlag ? _PadYMiddle : _PhoneYMiddle; }
        }

        public static float YBottom
        {
            get { return _PadFlag ? _PadYMiddle - _PadYHalf : _PhoneYMiddle - _PhoneYHalf; }
        }

        public static float YTop
        {
            get { return _PadFlag ? _PadYMiddle + _PadYHalf : _PhoneYMiddle + _PhoneYHalf; }
        }


        //直角交叉法

        public static Vector2 TouchInputCal(Vector2 pos0, Vector2 pos1)
        {
            if (_PadFlag)
            {
                _TempY0 = (pos0.y - _PadYMiddle)*_PadYHalfFactor;
                _TempY1 = (pos1.y - _PadYMiddle)*_PadYHalfFactor;
            }
            else
            {
                _TempY0 = (pos0.y - _PhoneYMiddle)*_PhoneYHalfFactor;
                _TempY1 = (pos1.y - _PhoneYMiddle)*_PhoneYHalfFactor;
            }
            // Each finger's offset is scaled by the half range. For a phone screen 1920 px high,
            // the middle is 768 and the half range is 1344, so y = 1440 gives 0.5.
            _TempY0 = KUtils.ClampAbs1(_TempY0);
            _TempY1 = KUtils.ClampAbs1(_TempY1);
            _TempY = (_TempY0 + _TempY1)*0.5f;
            if (_YInverse)
            {
                _TempY = -_TempY;
            }
            // Y is the mean of the two fingers and X is their difference. With finger values 0.5
            // and 0, Y is 0.25 and X is 0.5. X is negated when finger 0 is to the right, so
            // swapping the fingers gives the same result.
            _TempX = _TempY0 - _TempY1;
            _TempX = KUtils.ClampAbs1(_TempX);
            if (pos0.x > pos1.x)
            {
                _TempX = -_TempX;
            }

            return new Vector2(_TempX, _TempY);
        }

        public static Vector2 TouchInputCalNoMid(Vector2 pos0, Vector2 pos1)
        {
            if (_PadFlag)
            {
                // The positions here are already offsets from DragTwoCB. With a phone half range
                // of 1344 and a factor of 1.2, an offset of 560 gives 0.5.
                _TempY0 = pos0.y*_PadYHalfFactor*_SensitivityFactor;
                _TempY1 = pos1.y*_PadYHalfFactor*_SensitivityFactor;
            }
            else
            {
                _TempY0 = pos0.y*_PhoneYHalfFactor*_SensitivityFactor;
                _TempY1 = pos1.y*_PhoneYHalfFactor*_SensitivityFactor;
            }
            _TempY0 = KUtils.ClampAbs1(_TempY0);
            _TempY1 = KUtils.ClampAbs1(_TempY1);
            _TempY = (_TempY0 + _TempY1)*0.5f;
            if (_YInverse)
            {
                _TempY = -_TempY;
            }
            _TempX = _TempY0 - _TempY1;
            _TempX = KUtils.ClampAbs1(_TempX);
            if (pos0.x > pos1.x)
            {
                _TempX = -_TempX;
            }

            return new Vector2(_TempX, _TempY);
        }
    }
}
