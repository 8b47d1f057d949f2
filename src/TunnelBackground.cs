/*
 * Draws a tunnel of pooled rings spaced ringInterval apart on Z, spawning them up to
 * preSpawnDistance ahead of the plane. While gaming, it can also spawn ghost planes at random Z
 * gaps with random placement, spin and drift, leaving their motion to GhostPlaneMove. Everything
 * is parented under a ringParent object created in Start, which is shown and hidden along with the
 * background. Entering Idle returns all spawned objects to the pool and restarts spawning from z =
 * 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using VacuumShaders.CurvedWorld;

namespace Weltavex {
    public class TunnelBackground : Background {
        public bool ghostPlaneFlag;
        public float preSpawnDistance = 200;
        public float ringInterval = 30f; // each ring interval on z axis
        public GameObject ringPrefab;
        /// <summary>
        /// The ring material colour is the background colour multiplied by this factor.
        /// </summary>
        public float ringColorScale = 1.5f;
        public Material ringMaterial;

        public GameObject ghostPlanePrefab;
        public float ghostPlaneRadiusLow = 3f;
        public float ghostPlaneRadiusHigh = 7f;
        public float ghostPlaneIntervalLow = 100f;
        public float ghostPlaneIntervalHigh = 500f;
        public float ghostPlaneXYSpeedLimit = 0.5f;
        public float ghostPlaneZSpeedLow = 10f;
        public float ghostPlaneZSpeedHigh = 14f;
        public float ghostPlaneRotLimit = 5f;
        public float ghostPlaneWaveTimeLow = 10f;
        public float ghostPlaneWaveTimeHigh = 20f;

        float _planeZ;
        /// <summary>
        /// Z where the next ring goes; it advances by ringInterval after each spawn.
        /// </summary>
        float _ringSpawnZIndex;
        /// <summary>
        /// Z where the next ghost plane goes; it advances by a random gap after each spawn.
        /// </summary>
        float _ghostSpawnZIndex;

        List<GameObject> _ringList = new List<GameObject>();
        List<GameObject> _ghostList = new List<GameObject>();

        int _listCapacity;
        Transform _ringParent;

        /// <summary>
        /// A positive duration tweens the ring colour; zero or less sets it at once.
        /// </summary>
        public override void ColorChangeHandler(Color color, float duration) {
            if (duration > 0) {
                ringMaterial.DOColor(color * ringColorScale, duration);
            } else {
                ringMaterial.color = color * ringColorScale;
            }
        }

        public override void SetBackgroundActive(bool active) {
            base.SetBackgroundActive(active);
            // ringParent is a separate root object, so it must be toggled alongside the base
            // background.
            _ringParent.gameObject.SetActive(active);
        }

        void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Idle:
                    Reset();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ghost planes are cleared only when ghostPlaneFlag is on; spawning restarts from z = 0.
        /// </summary>
        void Reset() {
            for (int i = 0; i < _ringList.Count; i++) {
                KPool.Despawn(_ringList[i]);
            }
            _ringList.Clear();
            _ringSpawnZIndex = 0f;

            if (ghostPlaneFlag) {
                for (int i = 0; i < _ghostList.Count; i++) {
                    KPool.Despawn(_ghostList[i]);
                }
                _ghostList.Clear();
                _ghostSpawnZIndex = 0f;
            }
        }

        void SpawnGhostPlane() {
            GameObject ghostPlane = KPool.Spawn(ghostPlanePrefab);
            // Picks a random angle and radius, giving a point between ghostPlaneRadiusLow and
            // ghostPlaneRadiusHigh from the Z axis.
            float rad = UnityEngine.Random.Range(0, 360f);
            float dis = UnityEngine.Random.Range(ghostPlaneRadiusLow, ghostPlaneRadiusHigh);
            float x = dis * Mathf.Cos(rad);
            float y = dis * Mathf.Sin(rad);
            ghostPlane.transform.position = new Vector3(x, y, _ghostSpawnZIndex);
            // With the defaults, the next ghost is placed 100 to 500 units further along Z.
            _ghostSpawnZIndex += UnityEngine.Random.Range(ghostPlaneIntervalLow, ghostPlaneIntervalHigh);
            ghostPlane.transform.parent = _ringParent;
            _ghostList.Add(ghostPlane);
            GhostPlaneMove ghostPlaneMove = ghostPlane.GetComponent<GhostPlaneMove>();
            // Init runs before the random values are assigned below, so they are not overwritten.
            ghostPlaneMove.Init();
            ghostPlaneMove.waveTime = UnityEngine.Random.Range(ghostPlaneWaveTimeLow, ghostPlaneWaveTimeHigh);
            // Each ghost gets a random starting angle on one axis and spins only about the other
            // two.
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0:
                    ghostPlane.transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0, 360f), 0, 0);
                    ghostPlaneMove.rotSpeed = new Vector3(0, UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit));
                    break;
                case 1:
                    ghostPlane.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360f), 0);
                    ghostPlaneMove.rotSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), 0, UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit));
                    break;
                case 2:
                    ghostPlane.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360f));
                    ghostPlaneMove.rotSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), 0);
                    break;
            }
            // Sideways drift is within ±ghostPlaneXYSpeedLimit, and forward speed is 10 to 14 with
            // the defaults.
            ghostPlaneMove.moveSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneXYSpeedLimit, ghostPlaneXYSpeedLimit), UnityEngine.Random.Range(-ghostPlaneXYSpeedLimit, ghostPlaneXYSpeedLimit), UnityEngine.Random.Range(ghostPlaneZSpeedLow, ghostPlaneZSpeedHigh));
        }

        // Use this for initialization
        public override void Start() {
            base.Start();
            _listCapacity = (int)(preSpawnDistance / ringInterval) + 3;
            // Created at the scene root rather than under this object, which is why OnDisable and
            // OnEnable toggle it by hand.
            _ringParent = new GameObject("ringParent").transform;
            GameManager.GameStatusChange += GameStatusChangeHandler;
        }

        void OnDisable() {
            if (_ringParent != null) _ringParent.gameObject.SetActive(false);
        }

        private void OnEnable() {
            if (_ringParent != null) _ringParent.gameObject.SetActive(true);
        }

        // Update is called once per frame
        void Update() {
            // At most one ring spawns per frame: with the plane at z = 0, spacing 30 and lookahead
            // 200, rings 0 to 180 appear over seven frames, and the one at 210 appears once the
            // plane passes z = 10.
            if (_activeFlag) {
                _planeZ = PlaneController.Instance.transform.position.z;
                if (_planeZ + preSpawnDistance > _ringSpawnZIndex) {
                    GameObject ring = KPool.Spawn(ringPrefab);
                    ring.transform.eulerAngles = new Vector3(90, 0, 0);
                    ring.transform.position = new Vector3(0, 0, _ringSpawnZIndex);
                    ring.transform.parent = _ringParent;
                    _ringList.Add(ring);
                    _ringSpawnZIndex += ringInterval;
                }
                if (ghostPlaneFlag) {
                    if (_planeZ + preSpawnDistance > _ghostSpawnZIndex
                        && GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming) {
                        SpawnGhostPlane();
                        // After a spawn, only the newest three ghost planes are kept, and the
                        // oldest goes back to the pool.
                        if (_ghostList.Count > 3) {
                            KPool.Despawn(_ghostList[0]);
                            _ghostList.RemoveAt(0);
                        }
                    }
                }

            }
        }
    }
}
