/*
 * Moves the player's plane and replays its run backwards when a game ends. FixedUpdate pushes the
 * plane forward on z at idleZSpeed or gameZSpeed. While Gaming, it also turns steering input into
 * roll, vertical movement and a tilt of the skin model. PlaneTrigger reports gaps and hits through
 * the static PassThrough and Collision methods, and Collision ends the game outside Zen and About
 * modes. On Ending, Rewind builds a spline from startPoint through the passed obstacles to
 * endPoint, both placed by EndSet, and runs the splineMove tween back to its start before calling
 * GameManager.Idle; the Idle status handler then calls Reset.
 */
using System.Collections.Generic;
using DG.Tweening;
using SWS;
using UnityEngine;

namespace Weltavex {
    public class PlaneController : MonoBehaviour {
        public static ParticleSystem BurstInstance;
        public static ParticleSystem EndParticleInstance;
        public static PlaneController Instance;

        public ParticleSystem burst;
        public float gameZSpeed = 22f;
        public float idleZSpeed = 5f;
        public ParticleSystem endParticle;
        public Transform endPoint;
        public Light planeLight1;
        public Light planeLight2;
        public Light pointLight;

        public float rewindDelay = 0.5f;

        public float rewindMaxSpeed = 1.5f;

        public float rewindSpeedAccDuration = 5f;
        public Ease rewindSpeedAccEase;
        public float rotationSpeed;
        public Light spotLight;
        public Transform startPoint;
        public Vector3 startPos = new Vector3(0, 0, -3f);

        public float yMoveSpeed;

        public static float CurrSpeed {
            get { return Instance._zSpeed; }
        }

        /// <summary>
        /// 倒放速度占比，用于调色盘显示
        /// </summary>
        public static float RewindSpeedRatio {
            // Adding 0.3 keeps the ratio above zero at rest; for example, with rewindMaxSpeed 1.5,
            // a speed of 0 gives 0.2 and full speed gives 1.8 / 1.5 = 1.2.
            get { return (Instance._rewindSpeed + 0.3f) / Instance.rewindMaxSpeed; }
        }

        /// <summary>
        /// In Zen or About mode, a wall hit only snaps the plane back to x = 0, y = 0 at its
        /// current z, and obstacle hits are ignored. Otherwise the game ends with the reason "Wall"
        /// or "Coll" plus the obstacle code, for example "Coll3".
        /// </summary>
        public static void Collision(bool wall, int collisionIndex = 0) {
            //循环模式撞墙不是失败
            if (GameManager.CurrGameType == GameManager.GameTypeEnum.Zen || GameManager.CurrGameType == GameManager.GameTypeEnum.About) {
                if(wall)
                    Instance.transform.position = new Vector3(0, 0, Instance.transform.position.z);

                return;
            }

            if (wall)
                collisionIndex = -1;
            // Rewind reads this flag to decide whether to play the end particle, and Reset clears
            // it.
            Instance._collisionFlag = true;
            GameManager.End(wall ? "Wall" : "Coll" + collisionIndex);
            AudioManager.PlayCrash();
        }

        /// <summary>
        /// Score counts only while Gaming; the burst plays 5 units ahead of the plane.
        /// </summary>
        public static void PassThrough(bool showFX) {
            GameManager.GameStatusEnum status = GameManager.CurrStatus;

            switch (status) {
                case GameManager.GameStatusEnum.Gaming: {
                    GameManager.Score++;
                    if (showFX) {
                        BurstInstance.transform.position = Instance.transform.position + new Vector3(0, 0, 5f);
                        BurstInstance.Play();
                        AudioManager.PlayCheckpoint();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Black is ignored. Particles take the full color, while the lights get the same hue with
        /// saturation cut to 40%; for example, HSV (0.5, 1, 1) becomes (0.5, 0.4, 1). A positive
        /// duration tweens the lights, otherwise they switch at once.
        /// </summary>
        private void ColorChangeHandler(Color color, float duration) {
            if (color != Color.black) {
                BurstInstance.startColor = color;
                EndParticleInstance.startColor = color;
                SkinManager.SetSkinParticle(color);
                Vector3 hsv = KUtils.RGBToHSV(color);
                hsv.y *= 0.4f;
                color = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
                if (duration > 0) {
                    planeLight1.DOColor(color, duration);
                    planeLight2.DOColor(color, duration);
                    spotLight.DOColor(color, duration);
                    pointLight.DOColor(color, duration);                    
                }
                else {
                    planeLight1.color = color;
                    planeLight2.color = color;
                    spotLight.color = color;
                    pointLight.color = color;
                }
            }
        }

        private void FixedUpdate() {
            // Cleared on each step so that Idle and Ending add no leftover sideways motion.
            _tempPos = Vector3.zero;
            _tempModelPos = Vector3.zero;

            // During the touch guide, the guide's scripted input replaces the player's input.
            if (GameManager.ShowTouchGuide) {
                _tempInput = GameWidget.GuideInput;
            }
            else {
                _tempInput = InputManager.InputData;
            }

            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming) {
                _zSpeed = gameZSpeed;

                _tempRot = transform.localEulerAngles;
                // Roll changes by input.x times rotationSpeed degrees per second. Vertical
                // movement follows the plane's own up axis, which after rolling is no longer world
                // up.
                _tempRot.z += _tempInput.x * rotationSpeed * Time.deltaTime;
                _tempPos = transform.up * _tempInput.y * yMoveSpeed * Time.deltaTime;

                _tempModelRot = SkinManager.CurrSkin.trans.localEulerAngles;
                // Euler x comes back in the 0..360 range; mapping it to -180..180 makes a slight
                // nose-up read as a small negative angle rather than one near 360.
                if (_tempModelRot.x > 180)
                    _tempModelRot.x -= 360;
                // The target pitch is -(y + |x| / 2) times XRotLimit; for example, input (1, 0)
                // aims at -0.5 × XRotLimit. Each step eases part of the way there by XRotSpeed.
                _tempModelRot.x = Mathf.LerpAngle(_tempModelRot.x, -(_tempInput.y + Mathf.Abs(_tempInput.x) * 0.5f) * SkinManager.CurrSkin.XRotLimit, SkinManager.CurrSkin.XRotSpeed);
                _tempModelRot.y = Mathf.LerpAngle(_tempModelRot.y, _tempInput.x * SkinManager.CurrSkin.YRotLimit, SkinManager.CurrSkin.YRotSpeed);

                transform.rotation = Quaternion.Euler(_tempRot);
                SkinManager.CurrSkin.trans.localEulerAngles = _tempModelRot;

                // Turning lifts the model by |x| × XMoveFactor, eased in by XMoveLerpFactor.
                _tempModelPos = Vector3.up * Mathf.Abs(_tempInput.x) * SkinManager.CurrSkin.XMoveFactor;
                SkinManager.CurrSkin.trans.localPosition = Vector3.Lerp(SkinManager.CurrSkin.trans.localPosition, _tempModelPos, SkinManager.CurrSkin.XMoveLerpFactor);
            }
            else if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle) {
                _zSpeed = idleZSpeed;
            }

            // While Ending, only the rewind spline moves the plane, so forward motion stops.
            if (GameManager.CurrStatus != GameManager.GameStatusEnum.Ending) {
                _tempPos.z += _zSpeed * Time.deltaTime;

                transform.position += _tempPos;
            }
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Idle: {
                    Reset();
                    break;
                }
                case GameManager.GameStatusEnum.Gaming: {
                    // Starting a run moves the light rig onto the skin's light anchor and puts the
                    // skin under the plane so both follow steering; Reset undoes this.
                    planeLight1.transform.parent.parent = SkinManager.CurrSkin.lightAnchor;
                    planeLight1.transform.parent.localPosition = Vector3.zero;
                    SkinManager.CurrSkin.trans.parent = transform;
                    SkinManager.CurrSkin.trans.localEulerAngles = Vector3.zero;
                    break;
                }
                case GameManager.GameStatusEnum.Ending: {
                    Rewind();
                    break;
                }
            }
        }

        /// <summary>
        /// Runs after rewindDelay. Short rewinds tween the spline position straight to 0, while
        /// long ones ramp _rewindSpeed up to rewindMaxSpeed and let Update step backwards.
        /// SetUpdate(true) makes these tweens ignore Time.timeScale.
        /// </summary>
        private void RewindCB(WSimpleBundle bundle) {
            _rewindFlag = true;
            if (_rewindShortFlag)
                DOTween.To(() => _move.tween.fullPosition, x => _move.tween.fullPosition = x, 0, rewindSpeedAccDuration).SetUpdate(true).SetEase(rewindSpeedAccEase);
            else
                DOTween.To(() => _rewindSpeed, x => _rewindSpeed = x, rewindMaxSpeed, rewindSpeedAccDuration).SetUpdate(true).SetEase(rewindSpeedAccEase);
            SkinManager.CurrSkin.trans.DOLocalRotate(Vector3.zero, 3f).SetUpdate(true);
        }

        /// <summary>
        /// Stops the mover, clears its path and returns the game to idle.
        /// </summary>
        private void RewindEnd() {
            _rewindFlag = false;
            _move.Stop();
            _move.pathContainer = null;
            GameManager.Idle();
        }

        private void Start() {
            Instance = this;

            GameManager.GameStatusChange += GameStatusChangeHandler;
            RenderManager.ColorChange += ColorChangeHandler;

            // The particle instances come from the pool once and are shared through static fields
            // with PassThrough, Rewind and the color handler.
            BurstInstance = KPool.Spawn(burst);
            EndParticleInstance = KPool.Spawn(endParticle);
            _move = GetComponent<splineMove>();
            // A shader level below 30 quadruples the intensity of the two plane lights.
            if (SystemInfo.graphicsShaderLevel < 30) {
                planeLight1.intensity *= 4;
                planeLight2.intensity *= 4;
            }
            _zSpeed = idleZSpeed;
        }

        private void Update() {
            if (_rewindFlag) {
                // Subtracts a fixed amount each frame, so the speed of a long rewind follows the
                // frame rate.
                if (!_rewindShortFlag)
                    _move.tween.fullPosition -= _rewindSpeed;
                // The rewind ends at the start of the path or after endDuration real seconds since
                // Rewind began, a span that includes rewindDelay.
                if (_move.tween.fullPosition <= 0 || Time.realtimeSinceStartup - _rewindTS >= GameManager.Instance.endDuration) {
                    _move.tween.fullPosition = 0;
                    RewindEnd();
                }
            }
        }

        /// <summary>
        /// Returns the plane, lights and skin to their start setup and clears the collision flag.
        /// </summary>
        private void Reset() {
            planeLight1.transform.parent.parent = transform;
            planeLight1.transform.parent.localPosition = Vector3.zero;
            transform.position = startPos;
            SkinManager.CurrSkin.trans.parent = SkinManager.PlaneParent;
            SkinManager.CurrSkin.trans.localEulerAngles = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            _collisionFlag = false;
        }

        /// <summary>
        /// Records the camera's offset from the plane, places the start and end points and returns
        /// the rewind duration. Under 100 units of z this is endMinDuration and selects the short
        /// rewind; beyond that, one second is added per 250 units past 100, capped at
        /// endMaxDuration. For example, 600 units gives endMinDuration + 2.
        /// </summary>
        public float EndSet() {
            FollowCamera.CameraZ = FollowCamera.Instance.transform.position.z - transform.position.z;
            FollowCamera.CameraRotZ = FollowCamera.Instance.transform.eulerAngles.z - transform.eulerAngles.z;

            startPoint.position = startPos;
            endPoint.position = transform.position;
            endPoint.rotation = transform.rotation;

            float distance = endPoint.position.z - startPoint.position.z;
            float duration = 0;

            _rewindShortFlag = distance < 100;
            if (distance < 100)
                duration = GameManager.Instance.endMinDuration;
            else
                duration = GameManager.Instance.endMinDuration + (distance - 100) / 250.0f; 

            if (duration > GameManager.Instance.endMaxDuration)
                duration = GameManager.Instance.endMaxDuration;

            return duration;
        }
        /// <summary>
        /// Relies on startPoint and endPoint as placed by EndSet.
        /// </summary>
        private void Rewind() {
            if (_collisionFlag) {
                EndParticleInstance.transform.position = Instance.transform.position + new Vector3(0, 0, 1);
                EndParticleInstance.Play();
            }

            _rewindTS = Time.realtimeSinceStartup;
            PathManager path = GameManager.Instance.GetComponent<PathManager>();
            List<PlaneCollision> scList = CollisionSpawner.spawnList;
            // The waypoints are startPoint, the first CurrCollisionIndex spawned obstacles, then
            // endPoint; for example, an index of 3 gives 5 waypoints.
            Transform[] wps = new Transform[CollisionSpawner.CurrCollisionIndex + 2];
            wps[0] = startPoint;
            for (int i = 0; i < CollisionSpawner.CurrCollisionIndex; i++) {
                wps[i + 1] = scList[i].transform;
            }
            wps[CollisionSpawner.CurrCollisionIndex + 1] = endPoint;

            _rewindSpeed = 0;
            path.Create(wps, false);
            _move.SetPath(path);
            // Jumping to the last waypoint and pausing leaves the tween at the end of the path, so
            // the rewind runs it back toward 0.
            _move.GoToWaypoint(CollisionSpawner.CurrCollisionIndex + 1);
            _move.Pause();

            // Rewind motion starts after rewindDelay, through RewindCB.
            WTimerManager.AddTimer(rewindDelay, RewindCB, this, true);
        }

        #region Nested type: PassThroughPoint

        public class PassThroughPoint {
            public Vector3 position;
            public Vector3 rotation;
        }

        #endregion

        #region 可变的变量

        private splineMove _move;

        private bool _rewindFlag;

        /// <summary>
        /// EndSet sets this when the run covered less than 100 units of z.
        /// </summary>
        private bool _rewindShortFlag;
        private float _rewindSpeed;

        /// <summary>
        /// Real time at which Rewind started; endDuration is measured against it.
        /// </summary>
        private float _rewindTS;

        private Vector2 _tempInput;

        private Vector3 _tempModelRot;

        private Vector3 _tempPos;

        private Vector3 _tempRot;

        private float _zSpeed;
        #endregion

        private Vector3 _tempModelPos;

        private bool _collisionFlag;
    }
}
