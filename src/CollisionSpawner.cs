using System.Collections.Generic;
using UnityEngine;

namespace Weltavex {
    /// <summary>
    /// Spawns obstacles ahead of the plane while a round runs, with story texts between them. The
    /// gap moves off the corridor's centre as GameManager.Progress climbs, so a round starts easy.
    /// </summary>
    public class CollisionSpawner : MonoBehaviour {
        public PlaneCollision prefab;
        public float spawnDistance = 150f;
        public float interval = 60f;
        public float maxOffset = 5f;
        /// <summary>
        /// A story text every this many slots, halfway to the next obstacle; slot 0 has one.
        /// </summary>
        public int textEvery = 3;

        public static CollisionSpawner Instance;
        /// <summary>
        /// The round's obstacles in spawn order; the rewind flies back through them.
        /// </summary>
        public static List<PlaneCollision> spawnList = new List<PlaneCollision>();
        /// <summary>
        /// Gaps passed this round.
        /// </summary>
        public static int CurrCollisionIndex;

        float _spawnZ;
        int _slotIndex;

        public void RefreshCurrCollision() {
            CurrCollisionIndex++;
        }

        void SpawnSlot() {
            // Zen has obstacles only when the player asked for them; texts come either way.
            if (GameManager.CurrGameType != GameManager.GameTypeEnum.Zen || ZenWidget.ZenCollisionFlag) {
                float rad = Random.Range(0, Mathf.PI * 2f);
                float offset = maxOffset * GameManager.Progress;
                PlaneCollision pc = KPool.Spawn(prefab, new Vector3(Mathf.Cos(rad) * offset, Mathf.Sin(rad) * offset, _spawnZ), Quaternion.identity);
                pc.codeName = spawnList.Count;
                spawnList.Add(pc);
            }
            if (_slotIndex % textEvery == 0) {
                TextSpawner.SpawnText(_spawnZ + interval * 0.5f);
            }
            _slotIndex++;
            _spawnZ += interval;
        }

        void Clear() {
            for (int i = 0; i < spawnList.Count; i++) {
                KPool.Despawn(spawnList[i]);
            }
            spawnList.Clear();
            CurrCollisionIndex = 0;
            _slotIndex = 0;
        }

        void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Idle:
                    Clear();
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    // The first obstacle appears spawnDistance ahead of where the round starts.
                    _spawnZ = PlaneController.Instance.transform.position.z + spawnDistance;
                    break;
            }
        }

        void Awake() {
            Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;
        }

        void Update() {
            // The credits run has no obstacles; TextSpawner places its texts itself.
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming
                && GameManager.CurrGameType != GameManager.GameTypeEnum.About) {
                float planeZ = PlaneController.Instance.transform.position.z;
                while (_spawnZ < planeZ + spawnDistance) {
                    SpawnSlot();
                }
            }
        }
    }
}
